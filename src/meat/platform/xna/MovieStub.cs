/*
 * Minimal Movie whose setup adds one Sprite built from an Actor on the image loaded from
 * "ninja.png"; loop, cleanup, resume and pause do nothing.
 */
using com.alremex.meat.platform.xna;
using com.alremex.meat;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace com.alremex.meat.platform.xna
{
    public class MovieStub : Movie
    {
        public MovieStub()
        {

        }

        public override void setup()
        {
            Sprite s = new Sprite(new Actor(CreateImage("ninja.png")));
            addSprite(s);
        }

        public override void loop()
        {
        }

        public override void cleanup() { }
        public override void resume() {}
        public override void pause() { }
    }
}
