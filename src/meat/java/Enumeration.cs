using System;

namespace com.alremex.meat.java
{
    /// <summary>
    /// Simple Shim class to enable converted java code that uses
    /// Enumeration to work correctlt with Enumerator classes
    /// </summary>
    public
    class Enumeration
    {
        private int count;
        private Vector vector;

        public Enumeration(Vector v)
        {
            vector = v;
        }

        public
        bool HasMoreElements()
        {
            // Size is read on each call, so elements added while enumerating are still reached.
            return count < vector.Size();
        }
        public
        object NextElement()
        {
            if (count < vector.Size())
            {
                object o = vector.ElementAt(count);
                count++;
                return o;
            }
            // Reading past the end throws, as Java's NoSuchElementException does.
            throw new System.Exception("Java No Such Element Exception");
        }
    }
}
