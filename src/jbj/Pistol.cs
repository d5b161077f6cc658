/*
 * The base single-shot weapon. It sets default stats and upgrade ranges, fires a PistolBullet from
 * the board's attachment in the facing direction, adds a muzzle flash, and estimates whether a
 * shot would reach a target. Fire chains the base Weapon firing, recoil, the overridable
 * PlayAudio, bullet creation and the flash. Subclasses such as AutomaticPistol reuse this path and
 * change fields in their constructors. FromStream builds an instance with its defaults and then
 * reads saved state over them.
 */
using com.alremex.meat;
using com.alremex.meat.particles;

using System;
using com.galvetia.genericarcade;
using System.IO;

namespace com.alremex.jbj
{
    public class Pistol : Weapon
    {
        /// <summary>
        /// A template built by the first Pistol and shared by all of them. Each instance takes a
        /// duplicate.
        /// </summary>
        private static Actor attachment;

        protected float muzzle_flash_offset;

        public static Pistol FromStream(BinaryReader data_in)
        {
            Pistol p = new Pistol();
            p.Read(data_in);
            return p;
        }

        public Pistol() : base(1)
        {
            Name = "pistol";
            IconHOffset = JBJGame.SRC_GRAPHICS_SCALE / 2f;
            if(attachment == null)
            {
                attachment = new Actor(Movie.CreateImage("18px/player.png", false), 184, 0, 8, 8, 1);
                attachment.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            }

            Attachment = attachment.duplicate();
            ClipSize = 12;
            ReloadRate = TimeSpan.FromSeconds(0.2);
            RepeatRate = TimeSpan.FromSeconds(0.1);
            RecoilH = JBJGame.SRC_GRAPHICS_SCALE * 1;
            HVelocity = ArcadeGame.GRID_SIZE / 3f;
            muzzle_flash_offset = JBJGame.SRC_GRAPHICS_SCALE * 3;
            LevelUpRate = 2;
        }

        protected override void InitUpgrades()
        {
            SetUpgradeCosts(100, 3000);
            Type = WeaponTypes.Pistol;
            AddStat("range", 90, 150);
            AddStat("damage", 5, 20);
            AddStat("capacity", 24, 64);
            AddStat("difficulty", 1, 4, false);
        }

        private void AddMuzzleFlash(float x, float y)
        {
            Sprite muzzle_flash = Sprite.FromPool(Actor.FromPool(JBJGame.Game.actor_pistol_muzzleflash));
            // The flash is added to the board, so its coordinates are board-relative: Fire passes
            // the attachment offset alone. It sits half a unit above y and muzzle_flash_offset
            // ahead in the facing direction.
            muzzle_flash.loc[1] = y - (JBJGame.SRC_GRAPHICS_SCALE/2);

            switch(Board.Direction)
            {
                case Directions.Left: muzzle_flash.loc[0] = x - muzzle_flash_offset; break;
                case Directions.Right: muzzle_flash.loc[0] = x + muzzle_flash_offset; break;
            }

            Board.addSprite(muzzle_flash);
        }

        protected override void Fire()
        {
            base.Fire();
            Board.RecoilAttachment();

            PlayAudio();

            // The bullet's world position is the board position plus the attachment offset, half a
            // unit lower.
            PistolBullet pb = new PistolBullet(Board.Attachment.loc[0] + Board.loc[0], Board.Attachment.loc[1] + Board.loc[1] + (JBJGame.SRC_GRAPHICS_SCALE/2), Board.Direction, this);
            float bvelocity = Board.HMotion.Velocity;
            // Only when the board is moving the way it faces does the bullet add the board's
            // velocity and switch to RangeScaledForBoardVelocity. Moving backward leaves the
            // bullet's speed and range alone.
            if((Board.Direction == Directions.Left && Board.HVelocity < 0) ||
               (Board.Direction == Directions.Right && Board.HVelocity > 0))
            {
                pb.HMotion.Velocity += Board.HMotion.Velocity;
                pb.Range = RangeScaledForBoardVelocity;
            }
            JBJGame.World.Projectiles.addSprite(pb);
            AddMuzzleFlash(Board.Attachment.loc[0], Board.Attachment.loc[1]);

            switch(Board.Direction)
            {
                // The bullet then starts two graphics-scale units further ahead than the
                // attachment.
                case Directions.Left: pb.loc[0] -= JBJGame.SRC_GRAPHICS_SCALE*2; break;
                case Directions.Right: pb.loc[0] += JBJGame.SRC_GRAPHICS_SCALE*2; break;
            }
            pb.Affiliation = Board.Affiliation;
        }

        protected virtual void PlayAudio()
        {
            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PISTOL, 1, JBJGame.SFX_VOLUME_PISTOL);
        }

        public override bool IsLikelyToHitTarget(Rider target)
        {
            float range = Range;
            // ztime is how long the bullet takes to cover its full range at HVelocity.
            float ztime = Math.Abs(range / HVelocity);

            float xdiff = target.loc[0] - (Board.loc[0] + Board.Attachment.loc[0]);
            // Takes the shorter way across the wrap seam. Example: with a width of 1000, an xdiff
            // of -700 becomes 300.
            if(xdiff < (0 - (JBJGame.World.Width/2)))
            {
                xdiff += JBJGame.World.Width;
            }
            else if(xdiff > (JBJGame.World.Width/2))
            {
                xdiff -= JBJGame.World.Width;
            }

            // A target closing in along x extends the reach by the distance it covers in ztime.
            // Example: range 90 and HVelocity 10 give a ztime of 9, so a target moving at 2 raises
            // the range to 108.
            if(xdiff < 0 && target.HVelocity > 0) range += ztime * target.HVelocity;
            if(xdiff > 0 && target.HVelocity < 0) range += ztime * (0 - target.HVelocity);

            if(Math.Abs(xdiff) > range) return false;

            // ztime is recomputed for the actual gap. The target's vertical extent is then
            // stretched in its direction of motion by the distance it moves in that time.
            ztime = Math.Abs(xdiff / HVelocity);
            float ytop = target.CTop;
            float ybottom = target.CBottom;

            if(target.VVelocity < 0)
            {
                ytop += target.VVelocity * ztime;
            }
            else if(target.VVelocity > 0)
            {
                ybottom += target.VVelocity * ztime;
            }

            if(Board.loc[1] <= ybottom && Board.loc[1] >= ytop)
            {
                return true;
            }
            else if(target.VVelocity < 0 && Board.loc[1] <= ybottom && Board.loc[1] >= ytop - (JBJGame.SRC_GRAPHICS_SCALE*4))
            {
                return true;
            }
            else if(target.VVelocity > 0 && Board.loc[1] <= ybottom + (JBJGame.SRC_GRAPHICS_SCALE*4) && Board.loc[1] >= ytop)
            {
                return true;
            }

            return false;
        }
    }
}
