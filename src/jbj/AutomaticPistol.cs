/*
 * A faster-firing Pistol variant. Its constructor and InitUpgrades replace the Pistol defaults
 * with its own stats, sound and upgrade ranges. Fire runs the whole Pistol firing path first and
 * then lifts the board slightly. FromStream builds a fresh instance before reading saved state, so
 * the constructor defaults are in place first.
 */
using com.alremex.meat;
using com.alremex.meat.particles;

using System;
using System.IO;

namespace com.alremex.jbj
{
    public class AutomaticPistol : Pistol
    {
        /// <summary>
        /// Built lazily by the first instance and shared by all of them. Each weapon takes a
        /// duplicate rather than this actor itself. It is separate from Pistol's own static
        /// attachment.
        /// </summary>
        private static Actor attachment;

        private int counter = 0;

        public AutomaticPistol() : base()
        {
            Name = "gatling gun";
            Automatic = true;
            id = 3;
            // The Pistol constructor has already run at this point, so these assignments override
            // its defaults.
            if(attachment == null)
            {
                attachment = new Actor(Movie.CreateImage("18px/player.png", false), 176, 8, 8, 8, 1);
                attachment.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            }

            Attachment = attachment.duplicate();
            ReloadRate = TimeSpan.FromSeconds(0.2);
            RepeatRate = TimeSpan.FromSeconds(0.1);
            RecoilH = JBJGame.SRC_GRAPHICS_SCALE * 0.75f;
            ClipSize = 24;
            muzzle_flash_offset = JBJGame.SRC_GRAPHICS_SCALE * 4;
            IntroLevel = 3;
            LevelUpRate = 2;
        }

        protected override void InitUpgrades()
        {
            SetUpgradeCosts(250, 5000);
            Type = WeaponTypes.AutomaticPistol;
            AddStat("range", 110, 185);
            AddStat("damage", 3, 15);
            AddStat("capacity", 48, 240);
            AddStat("difficulty", 3, 15, false);
        }

        protected override void PlayAudio()
        {
            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_GATLING, 1, JBJGame.SFX_VOLUME_GENERIC);
        }

        protected override void Fire()
        {
            base.Fire();

            counter ++;

            // The board is lifted by two graphics-scale units per shot only while its y is greater
            // than the ceiling's bottom plus the player's height. PositionRider then moves the
            // rider to match the board.
            if(Board.loc[1] > JBJGame.World.Ceiling.CBottom + JBJGame.Game.player.Bounds.Height)
            {
                Board.loc[1] -= JBJGame.SRC_GRAPHICS_SCALE*2;
                Board.PositionRider();
            }
        }

        /// <summary>
        /// `new` hides Pistol.FromStream, so this type is returned. Read runs after construction so
        /// loaded values replace the defaults.
        /// </summary>
        public static new AutomaticPistol FromStream(BinaryReader data_in)
        {
            AutomaticPistol p = new AutomaticPistol();
            p.Read(data_in);
            return p;
        }

        public override Drawable UpgradeIcon
        {
            get { return Upgrades.actor_large_weapon_icons.getFrame(2); }
        }
    }
}
