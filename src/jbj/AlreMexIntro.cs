/*
 * Shows three sprites stacked at screen centre and drives their shared interference through a
 * small state machine. update adjusts the targets each frame according to state, and keyDown moves
 * from normal to fading in, or from idle to fading out. The bully sprite's target is the reference
 * value that the other two copy.
 */
using com.alremex.meat;
using com.alremex.generic;

namespace com.alremex.jbj {
    public class AlreMexIntro : Scene {
		private const int STATE_NORMAL = 1;
		private const int STATE_IN = 2;
		private const int STATE_OUT = 3;
		private const int STATE_IDLE = 4;

        private Actor actor_bully;
		private Actor actor_web;
		private Actor actor_twitter;
		private TeleportShaderSprite sprite_bully;
		private TeleportShaderSprite sprite_web;
		private TeleportShaderSprite sprite_twitter;

		/// <summary>
		/// Starts in STATE_NORMAL, where update holds every target at 0 until the first key press.
		/// </summary>
		private int state = STATE_NORMAL;

        public AlreMexIntro() : base(0, 0, MenuMovie.GameWidth, MenuMovie.GameHeight) {
			// intro logo
			BgColor = JBJGame.palette[1];

			Image img = Movie.CreateImage("18px/instructions.png", false);
			actor_bully = new Actor(img, 0, 101, 24, 25, 4);
			actor_bully.Mode = 1;
			actor_bully.Scale = MenuMovie.GraphicsScale * 4;
			actor_bully.FrameRate = 8;
			actor_web = new Actor(img, 96, 115, 78, 8, 1);
			actor_web.Scale = MenuMovie.GraphicsScale;
			actor_twitter = new Actor(img, 96, 123, 76, 9, 1);
			actor_twitter.Scale = MenuMovie.GraphicsScale;

			sprite_bully = new TeleportShaderSprite(actor_bully);
			sprite_bully.loc[0] = MenuMovie.GameWidth / 2;
			sprite_bully.loc[1] = MenuMovie.GameHeight / 3;
			addSprite(sprite_bully);
			sprite_web = new TeleportShaderSprite(actor_web);
			sprite_web.loc[0] = MenuMovie.GameWidth / 2;
			// Stacks each lower sprite below the previous one with a gap of twice GraphicsScale.
			sprite_web.Top = sprite_bully.Bottom + (MenuMovie.GraphicsScale * 2);
			addSprite(sprite_web);
			sprite_twitter = new TeleportShaderSprite(actor_twitter);
			sprite_twitter.loc[0] = MenuMovie.GameWidth / 2;
			sprite_twitter.Top = sprite_web.Bottom + (MenuMovie.GraphicsScale * 2);
			addSprite(sprite_twitter);
		}

		public override bool update ()
		{
			switch (state) {
			case STATE_IDLE:
				// Both checks mean a new random burst starts only after the previous one has
				// settled fully to zero.
				if (sprite_bully.TargetInterference == 0 && sprite_bully.Interference == 0) {
					if (Movie.randRange(120) == 0) {
						// The +10 keeps each burst at least 10 above what randRange returns, and
						// all three sprites get the same value.
						int interference = Movie.randRange(100) + 10;
						sprite_bully.TargetInterference = interference;
						sprite_web.TargetInterference = interference;
						sprite_twitter.TargetInterference = interference;
					}
				}
				break;
			case STATE_NORMAL:
				sprite_bully.TargetInterference = 0;
				sprite_web.TargetInterference = 0;
				sprite_twitter.TargetInterference = 0;
				break;
			case STATE_IN:
				// The guard stops the count below zero; reaching zero hands over to STATE_IDLE.
				if (sprite_bully.TargetInterference > 0) sprite_bully.TargetInterference --;
				sprite_web.TargetInterference = sprite_bully.TargetInterference;
				sprite_twitter.TargetInterference = sprite_bully.TargetInterference;
				if (sprite_bully.TargetInterference == 0) {
					// finished interference decrease
					state = STATE_IDLE;
				}
				break;
			case STATE_OUT:
				// Grows by one per frame with no upper limit while in STATE_OUT.
				sprite_bully.TargetInterference ++;
				sprite_web.TargetInterference = sprite_bully.TargetInterference;
				sprite_twitter.TargetInterference = sprite_bully.TargetInterference;
				break;
			default:
				break;
			}
			return base.update ();
		}

		public override void keyDown (int k)
		{
			switch (state) {
			case STATE_NORMAL:
				// Sets the starting value that STATE_IN then counts down by one per frame.
				sprite_bully.TargetInterference = CHECK_COLLISIONS;
				sprite_web.TargetInterference = CHECK_COLLISIONS;
				sprite_twitter.TargetInterference = CHECK_COLLISIONS;
				state = STATE_IN;
				break;
			case STATE_IDLE:
				state = STATE_OUT;
				break;
			}
			base.keyDown (k);
		}

    }
}
