using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace com.alremex.meat.platform.xna
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class MEATGame : Game
    {
        #region Fields

        /// <summary>
        /// The frames per second that the movies run their simulation at (MenuMovie sets 60).
        /// </summary>
        public const int SIM_RATE = 60;

        /// <summary>
        /// Created by type name on the first Initialize, then driven from Update and Draw.
        /// </summary>
        private Movie movie;
        GraphicsDeviceManager graphics_device_manager;
        private string movie_name;
        System.Reflection.Assembly app_assembly;
        XnaPlatform platform;
        /// <summary>
        /// Set after each movie.update and cleared in Draw, so at most one update runs per drawn
        /// frame.
        /// </summary>
        bool update_lock = false;
        protected bool exiting = false;
        /// <summary>
        /// Set on activation so the next Update rebuilds images; Initialize clears it because
        /// images are created fresh there.
        /// </summary>
        protected bool reload = true;

        #endregion

        #region Initialization

        public MEATGame(System.Reflection.Assembly assembly, string movie_name, XnaPlatform platform, DisplayOrientation orientation)
        {
            Content.RootDirectory = "Content";
            graphics_device_manager = new GraphicsDeviceManager(this);
            graphics_device_manager.PreferMultiSampling = false;
            this.movie_name = movie_name;
            this.platform = platform;
            this.app_assembly = assembly;
        }

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return graphics_device_manager; }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Runs first so the graphics device exists before offscreen images are set up.
            base.Initialize();
            reload = false;
            platform.Game = this;
            XnaImage.InitOffscreenImages();
            if (movie == null)
            {
                // movie_name must be a full type name in app_assembly with a public parameterless
                // constructor; the cast throws if the type is not a Movie.
                System.Runtime.Remoting.ObjectHandle handle = Activator.CreateInstance(app_assembly.GetName().ToString(), movie_name);
                movie = (Movie)handle.Unwrap();
            }
            movie.start();
        }

        #endregion

        #region Content Loading

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            MEAT.Platform.Debug("******** Load Content Called ***********");
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                movie.stop();
            }
            if (reload)
            {
                // Cleared first so one activation gives one rebuild.
                reload = false;
                MEAT.Platform.Debug("Reloading Graphics");
                platform.Game = this;
                if (platform != null)
                {
                    XnaImage.RecreateImages();
                }
            }
            if (!update_lock)
            {
                movie.update();
                update_lock = true;
            }
            else
            {
                // Extra Update calls before the next Draw, as when a fixed time step catches up,
                // count as dropped frames.
                movie.DroppedFrame();
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            movie.redraw();
            base.Draw(gameTime);
            update_lock = false;
        }

        public Movie Movie
        {
            get { return movie; }
        }
        #endregion

        #region WP7 Lifecycle Management

        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            MEAT.Platform.Debug("MEATGame.OnActivated Called (" + GetHashCode() + ")");
            //recreate graphics if dirty
            if (movie != null) {
                reload = true;
                movie.showNotify();
            }
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            base.OnDeactivated(sender, args);
            //WP7 is killing the GPU but this pauses the game and lets the program shutdown evenly

            MEAT.Platform.Debug("MEATGame.OnDeactivated Called (" + GetHashCode() + ")");
            // Skipped while exiting so flushed images are not cached again. Caching errors are
            // logged and swallowed so deactivation still completes.
            if (!exiting && movie != null)
            {
                movie.hideNotify();
                try
                {
                    XnaImage.CacheOffscreenImages();
                }
                catch (Exception e)
                {
                    MEAT.Platform.Debug(e.ToString());
                }
            }
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);
            MEAT.Platform.Debug("MEATGame.OnExiting Called (" + GetHashCode() + ")");
            // Images are flushed and exiting set before Environment.Exit, which ends the process
            // at once.
            XnaImage.FlushOffscreenImages();
            exiting = true;
            Environment.Exit(0);
        }


        #endregion
    }
}
