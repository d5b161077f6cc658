using System.Collections.Generic;

namespace com.alremex.meat.java
{
    /// <summary>
    /// Simple Shim class to enable converted java code that uses
    /// JAVA.UTIL.Vector to work correctlt with Enumerator classes
    /// </summary>
    public
    class Vector : List<object>
    {
        /// <summary>
        /// Java-style names over List&lt;object&gt;, so converted code can call them as they are.
        /// </summary>
        public
        int Size()
        {
            return this.Count;
        }

        public
        void AddElement(object o)
        {
            this.Add(o);
        }

        public
        void AddElementAt(int i, object o)
        {
            this.Insert(i, o);
        }

        public
        void RemoveAllElements()
        {
            this.Clear();
        }

        public
        void RemoveElement(object o)
        {
            this.Remove(o);
        }

        public
        object ElementAt(int i)
        {
            return this[i];
        }

        public
        Enumeration Elements()
        {
            // Each call returns a new Enumeration that starts from the first element.
            return new Enumeration(this);
        }

    }
}
