/*
 * Acts as both the sequence and its own cursor over a fixed private array of 24 Foo slots.
 * GetEnumerator rewinds the shared index and returns the same object, so two enumerations running
 * at once move a single index.
 */
using System.Collections;
using System.Collections.Generic;

namespace com.alremex
{
    public class FooEnumerator : IEnumerable<Foo>, IEnumerator<Foo>
    {
        private int count;
        private Foo[] foo = new Foo[24];
        public FooEnumerator()
        {

        }


        public IEnumerator<Foo> GetEnumerator()
        {
            this.count = -1;
            return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool MoveNext()
        {
            // Once count reaches the array length it stops increasing, so further calls after the
            // end keep returning false.
            if (count >= foo.Length)
            {
                return false;
            }
            this.count++;
            return this.count < foo.Length;
        }

        public void Reset()
        {
            this.count = -1;
        }

        public Foo Current
        {
            get { return foo[this.count]; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        public void Dispose() { }
    }
}
