/*
 * A horizontal-only virtual analog stick of the sticky elastic type. Its pad radius is a quarter
 * inch converted with the platform's pixel density, so at 160 pixels per inch it is 40 pixels; the
 * cast truncates fractions. It creates no button sprites, and UpdateState defers to the base.
 */
using System;

using com.alremex.meat;
using com.alremex.meat.input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace com.alremex.jbj
{
    public class JBJElasticController : VirtualAnalogStick
    {
        public JBJElasticController ()
            : base (Directions.Left | Directions.Right)
        {
            Type = VirtualAnalogStickType.StickyElastic;
        }

        public override int VPadRadiusPixels
        {
            get
            {
                return (int)(0.25f * MEAT.Platform.PixelsPerInch);
            }
        }

        public override void  InitButtonSprites ()
        {

        }


        public override void UpdateState ()
        {
            base.UpdateState ();
        }
    }
}
