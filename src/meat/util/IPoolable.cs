namespace com.alremex.util
{
    /// <summary>
    /// An object that can be kept in an <c>ObjectPool</c> and handed out again instead of being
    /// rebuilt. The pool keeps the two state flags; the owner sets <c>PoolAutoRelease</c> when the
    /// engine should give the object back by itself (e.g. when its sprite leaves the scene).
    /// </summary>
    public interface IPoolable
    {
        /// <summary>
        /// True once a pool has handed the object out, so it belongs to a pool. Objects built
        /// with <c>new</c> stay false and a pool will not take them in.
        /// </summary>
        bool PoolIsValid { get; set; }

        /// <summary>
        /// True while the object waits in its pool; false while someone uses it.
        /// </summary>
        bool PoolIsFree { get; set; }

        /// <summary>
        /// True when the object should go back to its pool by itself once its user drops it.
        /// </summary>
        bool PoolAutoRelease { get; set; }

        /// <summary>
        /// Resets the object to its freshly built state; the pool calls it before handing a reused
        /// object out.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Drops the object's links to others; the pool calls it when the object comes back.
        /// </summary>
        void Release();
    }
}
