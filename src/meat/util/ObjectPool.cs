using System.Collections.Generic;
using com.alremex.util;

namespace com.alremex.meat.util
{
    /// <summary>
    /// A pool of reusable objects. <c>Get</c> hands out a free object, or builds a new one when
    /// none is free; <c>Release</c> takes an object back for later reuse. Objects that did not come
    /// from a pool, or that are already free, are ignored by <c>Release</c>, so a double release
    /// can't hand the same object out twice.
    /// </summary>
    public class ObjectPool<T> where T : class, IPoolable, new()
    {
        private readonly string name;
        private readonly Stack<T> free;

        /// <summary>
        /// Makes an empty pool.
        /// </summary>
        /// <param name="name">A name for debug output, e.g. "ACTOR".</param>
        /// <param name="capacity">How many free objects to make room for at first; the pool
        /// grows past it when needed.</param>
        public ObjectPool(string name, int capacity)
        {
            this.name = name;
            this.free = new Stack<T>(capacity);
        }

        /// <summary>
        /// Hands out a free object, reset with <c>Initialize</c>, or a new one when the pool is
        /// empty. The object is marked as in use and as belonging to a pool.
        /// </summary>
        public T Get()
        {
            T item;
            if (free.Count > 0)
            {
                item = free.Pop();
                item.Initialize();
            }
            else
            {
                item = new T();
            }
            item.PoolIsFree = false;
            item.PoolIsValid = true;
            return item;
        }

        /// <summary>
        /// Takes an object back: its links are dropped with <c>Release</c>, it is marked free and no
        /// longer auto-released, and it waits for the next <c>Get</c>.
        /// </summary>
        public void Release(T item)
        {
            if (item == null || !item.PoolIsValid || item.PoolIsFree)
            {
                return;
            }
            item.Release();
            item.PoolIsFree = true;
            item.PoolAutoRelease = false;
            free.Push(item);
        }

        public override string ToString()
        {
            return name + " pool (" + free.Count + " free)";
        }
    }
}
