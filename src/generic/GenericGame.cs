/*
 * Declares an abstract scene base for games, with hooks for starting, resuming, pausing, loading
 * and enabling sound, redrawing the HUD and border, freeing memory and quitting to the main menu,
 * plus an abstract Score property.
 */
using com.alremex.meat;


namespace com.alremex.generic
{
    public abstract class GenericGame : Scene
    {
        public abstract void startGame();
        public abstract void resumeGame();
        public abstract void freeMemory();
        public abstract void pause(bool on);
        public abstract bool pauseAllowed();
        public abstract void loadSounds();
        public abstract int Score
        {
            get;
            set;
        }

        public abstract void redrawHUD();
        public abstract void redrawBorder();
        public abstract void soundOn();
        public abstract bool quitToMainMenu();

        static GenericGame()
        { }

        public GenericGame()
            : base()
        { }

        /// <summary>
        /// Passes 0,0 as the origin to the base, so x and y have no effect.
        /// </summary>
        public GenericGame(int x, int y, int width, int height)
            : base(0, 0, width, height)
        { }

        /// <summary>
        /// Does nothing by default; a subclass can override it to rebuild graphics state.
        /// </summary>
        public virtual void RefreshGraphicsContext() { }

    }

}
