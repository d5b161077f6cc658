/*
 * On any key, passes the key to the base scene, then sets the menu movie's next state to 4.
 */
using com.alremex.meat;
using com.alremex.generic;

namespace com.alremex.jbj {
    public class AlreMexOutro : Scene {
        public AlreMexOutro() : base(0, 0, MenuMovie.GameWidth, MenuMovie.GameHeight) {
		}

		public override void keyDown (int k)
		{
			base.keyDown (k);
			// End state
			((MenuMovie) Movie.movie).StateNext = 4;
		}
    }
}
