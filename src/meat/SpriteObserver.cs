namespace com.alremex.meat
{
    /// <summary>
    /// Receives events from the sprites it watches.
    /// </summary>
    public interface SpriteObserver
    {
        void spriteDied(Sprite sprite);

        void spriteChangedActor(Sprite sprite, Actor actor);

        /// <summary>
        /// Returning false from update or doCollisionDetection tells the sprite how to proceed.
        /// What it does with false is left to Sprite.
        /// </summary>
        bool update(Sprite sprite);

        bool doCollisionDetection(Sprite sprite);

        bool motionEvent(Sprite sprite, motion.Motion motion, Actions action);

        void timerEvent(Sprite sprite, int id);

        /** overlay pointer event handler
         * @desc event handler for pointer events. Any class can
         *       be a pointer event listener if it implements this interface
         * @name pointerEvent
         */
        bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y);
    }
}
