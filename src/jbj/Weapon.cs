/*
 * Models a weapon mounted on a board and the crate that offers one as a pickup. FirePressed fires
 * at once when the repeat delay and clip allow, then sets fire_held so Update keeps firing
 * automatic weapons each tick. Update also clears the clip count once ReloadRate has passed since
 * the last shot. Each shot pushes recoil into the board's motions and the camera. Setting Level
 * caps it, and the base AdjustStatsForLevel then rebuilds Range, Damage, capacity and Difficulty
 * from the upgrade stats and resets Ammo. WeaponCrate moves from normal to flashing to spinning
 * and back, driven by its own actor-change callbacks.
 */
namespace com.alremex.jbj
{
	using System;
	using com.alremex.meat;
	using com.alremex.meat.gameutil;

	public class Weapon : Upgradeable
	{
		/// <summary>
		/// Index into JBJGame.Game.actors_weapon_icons used by Icon.
		/// </summary>
		protected int  id;

        private bool automatic;
        private TimeSpan repeat_rate;
		private TimeSpan reload_rate;
		private int clip_size;

        public const int ID_ROCKETBOARD      = 0;
        public const int ID_PISTOL           = 1;
        public const int ID_SHOTGUN          = 2;
        public const int ID_AUTOMATIC_PISTOL = 3;
        public const int ID_GRENADE_LAUNCHER = 4;
        public const int ID_PLASMA_RIFLE     = 5;
        public const int ID_FLAMETHROWER     = 6;
        public const int ID_NONE             = 256;

		int level;
		int ammo;
		/// <summary>
		/// Shots in the current clip; firing stops at ClipSize until Update zeroes this.
		/// </summary>
		int shots_since_last_reload;
		DateTime time_last_fired;
		DateTime time_last_reload;
		bool fire_held;
		/// <summary>
		/// Counts every shot, and its parity picks the sign of vertical recoil in Fire.
		/// </summary>
		int rv_counter;
		DateTime time_last_out_of_ammo_sound_played;
		/// <summary>
		/// Least gap between two plays of the out-of-ammo sound; the on-screen message is not
		/// limited by it.
		/// </summary>
		TimeSpan timespan_out_of_ammo_audio = TimeSpan.FromSeconds(2);

		public Weapon(int id)
		{
			this.id = id;
			Attachment = Actor.Blank;
			time_last_fired = DateTime.MinValue;
			time_last_reload = DateTime.MinValue;
			automatic = false;
			// long.MinValue ticks is the most negative span, so every elapsed-time test against
			// these rates passes until a subclass sets real rates.
			repeat_rate = new TimeSpan(long.MinValue);
			reload_rate = new TimeSpan(long.MinValue);
			clip_size = 6;
			Type = WeaponTypes.None;
			InitUpgrades();
			// Must come after InitUpgrades, because the Level setter calls AdjustStatsForLevel,
			// which reads the stats InitUpgrades adds.
			Level = 0;
			IntroLevel = 0;
			LevelUpRate = 1;
		}

        public void Update()
        {
			// Auto-fire only runs while fire is held, the clip is not spent and the repeat delay
			// has passed; a clip counts shots, and Ammo must also be above zero.
			if (Automatic && fire_held && shots_since_last_reload < clip_size && Ammo > 0 && DateTime.Now-time_last_fired > RepeatRate) {
				Fire();
				time_last_fired = DateTime.Now;
			}
			// Timed from the last shot, not the last reload, so steady firing postpones the reset.
			// With a clip of 6, auto-fire stops after six shots, and one ReloadRate later the
			// count returns to 0 and firing resumes.
			if (shots_since_last_reload > 0 && DateTime.Now-time_last_fired > ReloadRate) {
				shots_since_last_reload = 0;
				time_last_reload = DateTime.Now;
			}
        }

        public Actor Icon { 
			get {
				return JBJGame.Game.actors_weapon_icons[id];
			}
		}

        // sprite to be attached to rider and moved around. eg, a gun
        // to hold and fire.
        public virtual Actor Attachment { get; protected set; }
        public int MaxAmmo { get; set; }
        public int Ammo { 
			get { return ammo; } 
			// Only the upper bound is clamped, and the cap uses MaxAmmo as it is now, so MaxAmmo
			// must be set before Ammo.
			set { 
				ammo = value;
				if (ammo > MaxAmmo) {
					ammo = MaxAmmo;
				}
			}
		}
		public float IconHOffset { get; set; }

		// store stats
		public int Range { get; set; }
		public int Damage { get; set; }
		public int Difficulty { get; set; }

        // default type
        public WeaponTypes Type { get; protected set; }
        // range scaled for additional velocity boost by board movement
        public float RangeScaledForBoardVelocity {
            get {
                float board_vel = Math.Abs(Board.HVelocity);
                // Example: HVelocity 4 and board velocity -2 give a scale of (4+2)/4 = 1.5, so a
                // Range of 300 becomes 450.
                float scale = (HVelocity+board_vel) / HVelocity;
                return Range * scale;
            }
        }

		public virtual TimeSpan RepeatRate { get { return repeat_rate; } protected set { repeat_rate = value; } }
		public virtual bool Automatic { get { return automatic; } protected set { automatic = value; } }
		public virtual TimeSpan ReloadRate { get { return reload_rate; } set { reload_rate = value; } }
		// shots per reload
		public virtual int ClipSize { get { return clip_size; } protected set { clip_size = value; } }
        // horizontal and vertical recoil values
        public virtual float RecoilH { get; set; }
        public virtual float RecoilV { get; set; }
        // the weapons own velocity, independant of the board
        public virtual float HVelocity { get; set; }


        /// <summary>
        /// Same test FirePressed uses; unlike Update, it does not look at Ammo.
        /// </summary>
        public bool CanFire() {
			return DateTime.Now-time_last_fired > RepeatRate && shots_since_last_reload < ClipSize;
		}
		public void FirePressed() {
			if (DateTime.Now-time_last_fired > RepeatRate && shots_since_last_reload < ClipSize) {
				Fire();
				time_last_fired = DateTime.Now;
			} 
			// Set even when no shot was fired, so a held trigger lets Update fire once the delay
			// or reload allows.
			fire_held = true;
		}

		public void FireReleased() {
			fire_held = false;
		}

        /// <summary>
        /// Counters are bumped before recoil, so the first shot sees rv_counter 1 and takes the
        /// subtracting branch.
        /// </summary>
        protected virtual void Fire()
        {
			Ammo--;
			rv_counter++;
			shots_since_last_reload++;
			// where is the sprite facing?
			// then apply the recoil in the right direction
			var motion_h = Board.HMotion;
			if (motion_h != null) {
				// Recoil opposes the facing: facing left adds RecoilH to the board's velocity, and
				// the camera shifts by the same amount times SRC_GRAPHICS_SCALE.
				switch (Board.Direction) {
					case Directions.Left: 
						motion_h.Velocity += RecoilH;
						JBJGame.Game.Camera.X += RecoilH*JBJGame.SRC_GRAPHICS_SCALE;
						break;
					case Directions.Right:
						motion_h.Velocity -= RecoilH;
						JBJGame.Game.Camera.X -= RecoilH*JBJGame.SRC_GRAPHICS_SCALE;
						break;
				}
			}
			// apply varying degrees of vertical recoil in a semi-random way
			var motion_v = Board.VMotion;
			if (motion_v != null && RecoilV > 0f) {
				var random_rv = Movie.randRangeFloat(RecoilV);
				// Alternates the sign on even and odd shots so vertical kicks swing up and down
				// instead of adding up.
				if ((rv_counter % 2) == 0) {
					motion_v.Velocity += random_rv;
				} 
				else {
					motion_v.Velocity -= random_rv;
				}
			}
			// Only an exact drop to zero triggers this, on the shot that spends the last round.
			if (Ammo == 0) {
				OutOfAmmo();
			}
        }
		public void OutOfAmmo(){
			// play play an appropriate sound / animation
			JBJGame.Game.Message.Display("out of ammo", 120, 30);
			// for now, ensure the audio isn't played back to back
			if (DateTime.Now-time_last_out_of_ammo_sound_played > timespan_out_of_ammo_audio) {
				MEAT.Platform.MediaInterface.Play(JBJGame.SFX_OUT_OF_AMMO, 1, JBJGame.SFX_VOLUME_GENERIC);
				time_last_out_of_ammo_sound_played = DateTime.Now;
			}
		}

        public Board Board { get; set; }

        public void MaximiseAmmo() { Ammo = MaxAmmo; }

		public bool IsWithinHorizontalRangeOfSprite(Sprite target) {
            // this allows for the target wrapping around the screen...
            // ie, diff == -13 if screen is Width 12 and wrapped
            var diff = target.loc[0] - (Board.loc[0] + Board.Attachment.loc[0]);
            if (diff < 0 - (JBJGame.World.Width/2)) {
                diff += JBJGame.World.Width;
            } else if (diff > (JBJGame.World.Width/2)) {
                diff -= JBJGame.World.Width;
            }
			if (Math.Abs(diff) > Range) {
				return false;
			}
			return true;
		}
		public bool IsLikelyToHitPlayer { get { return IsLikelyToHitTarget(JBJGame.Game.player); } }
		public virtual bool IsLikelyToHitTarget(Rider target) {
			if (!IsWithinHorizontalRangeOfSprite(target)) {
				return false;
			}   // within the targets bounds
			// Height test is inclusive: the board's y must lie between the target's CTop and
			// CBottom.
			if (Board.loc[1] <= target.CBottom && Board.loc[1] >= target.CTop) {
				return true;
			}
			return false;
		}
		public float IdealHeightToHitPlayer { get { return IdealHeightToHit(JBJGame.Game.player); } }
		public virtual float IdealHeightToHit(Sprite target) {
			// Midpoint of the collision box; CTop 100 and CBottom 140 give 120.
			return target.CTop + (target.CBottom-target.CTop) / 2f;
		}

		public int IntroLevel { get; protected set; }
		public int LevelUpRate { get; protected set; }

		protected virtual void InitUpgrades()
		{

			SetUpgradeCosts(100, 2000);
			AddStat("range", 100, 200);
			AddStat("damage", 5, 25);
			AddStat("capacity", 24, 48);
			AddStat("difficulty", 1, 5, false);
		}

        protected virtual void AdjustStatsForLevel() {
			// Stat range is scaled by SRC_GRAPHICS_SCALE, so Range is in the same units as loc.
			Range = StatValue("range") * JBJGame.SRC_GRAPHICS_SCALE;
			MaxAmmo = StatValue("capacity");
			Damage = StatValue("damage");
			Difficulty = StatValue("difficulty");
			// Set after MaxAmmo so the setter clamps against the new capacity; each level change
			// therefore refills ammo.
			Ammo = DefaultAmmo;
		}

		public virtual int DefaultAmmo { 
			get {
				// Half of MaxAmmo but at least two clips. With ClipSize 6: MaxAmmo 48 gives 24,
				// and MaxAmmo 20 gives 12. MaxAmmo 10 also gives 12, but the Ammo setter then
				// clamps it to 10.
				var amount = MaxAmmo/2;
				if (amount < ClipSize*2) {
					return ClipSize*2;
				}
				return amount;
			}
		}

		public override int Level  { 
			get { return level; } 
			set {
				level = value;
				// Caps at 9 but not below zero; every assignment, even of the same value, reruns
				// AdjustStatsForLevel.
				if (level > 9) {
					level = 9;
				}
				AdjustStatsForLevel();
			}
		}
		public override Drawable UpgradeIcon { 
			get { return Upgrades.actor_large_weapon_icons.getFrame(0); }
		}
		public override void Upgrade() {
			if (!IsFullyUpgraded) {
				Level += 1;
			}
			// The object casts make this an identity test; the HUD is refreshed whenever this is
			// its weapon, upgraded or not.
			if ((object)JBJGame.Game.Hud.Weapon == (object)this) { 
				JBJGame.Game.Hud.UpdateWeapon(this);
			}
		}
		public void Write(System.IO.BinaryWriter data_out)
		{
			// Byte order is Level as Int32, then Locked as bool; Read must match it. Ammo is not
			// saved, and Read's Level assignment resets it.
			data_out.Write(Level);
			data_out.Write(Locked);
		}
		protected void Read(System.IO.BinaryReader data_in) {
			Level = data_in.ReadInt32();
			Locked = data_in.ReadBoolean();
		}
    }



	public class DummyWeapon : Weapon
	{
		public DummyWeapon() : base(ID_NONE)
		{
			Type = WeaponTypes.None;
		}
		protected override void InitUpgrades()
		{
			base.InitUpgrades();
			AddStat("difficulty", 0, 0, false);
		}
	}
	
	
	/// <summary>
    /// When the player collects a weapon crate, instantiate one of these
    /// </summary>
    public class WeaponCrate : Pickup, SpriteObserver
    {
        Weapon weapon;
        Sprite sprite_icon;
        Digits digits_ammo;

        bool can_be_collected;
        int max_spin_speed;
        int min_spin_speed;
        /// <summary>
        /// Goes NORMAL, then FLASHING in OnCollected, then SPINNING on the next actor change, then
        /// NORMAL on the change after that.
        /// </summary>
        int state;
        float spin_speed;
        float spin_speed_inc;

        const int STATE_NORMAL = 0;
        const int STATE_SPINNING = 1;
        const int STATE_FLASHING = 2;


        public WeaponCrate(Weapon weapon)
			: base(JBJGame.Game.actor_weapon_crate)
        {
			ID = 3;
            can_be_collected = true;
            max_spin_speed = 1;
            min_spin_speed = 12;
            // (12 - 1) / 128 = 0.0859375 per update, so spin_speed goes from 1 to the cap of 12 in
            // 128 updates.
            spin_speed_inc = (min_spin_speed - max_spin_speed) / (128f);
            spin_speed = max_spin_speed;
            state = STATE_NORMAL;
            ScannerIcon = Scanner.actor_pickup_crate;

            digits_ammo = new Digits(3, JBJGame.Game.actor_healthbar_digits);
            digits_ammo.Alignment = 2;
            digits_ammo.DisplayMode = 1;
            digits_ammo.Spacing = 0 - JBJGame.SRC_GRAPHICS_SCALE;
            Weapon = weapon;
            // Weapon must be assigned first, since Icon and Ammo are read from it here.
            sprite_icon = new Sprite(Actor.FromPool(Weapon.Icon));
            digits_ammo.Display = Weapon.Ammo;
			MaintainCollisionBoundary = true;
        }

        public override void AddedToScene(Scene scene) {
            scene.addSprite(sprite_icon, channel+1);
            scene.addSprite(digits_ammo, channel+1);
            base.AddedToScene(scene);
        }

        public override bool update()
        {
            sprite_icon.loc[0] = loc[0] + Weapon.IconHOffset;
            sprite_icon.loc[1] = loc[1] + JBJGame.SRC_GRAPHICS_SCALE*2;

            digits_ammo.loc[0] = loc[0];
            // Digits sit two scaled pixels above the crate's collision top.
            digits_ammo.Bottom = CTop - (JBJGame.SRC_GRAPHICS_SCALE * 2);
            switch (state)
            {
                case STATE_NORMAL:      // normal operation
                {
                    // Collection is re-armed, along with ID 3, only once the crate's box overlaps
                    // neither the player nor the player's pickup detector.
                    if (!CollisionBoundary.BoundingBox.Intersects(JBJGame.Game.player.CollisionBoundary.BoundingBox) &&
						!CollisionBoundary.BoundingBox.Intersects(JBJGame.Game.player.pickup_detector.CollisionBoundary.BoundingBox)) {
					    can_be_collected = true;
						ID = 3;
					}
                    break;
                }
				case STATE_SPINNING:
				{
					spin_speed += spin_speed_inc;
					if (spin_speed > min_spin_speed) {
						spin_speed = min_spin_speed;
					}
					// FrameRate takes the truncated value, so it changes only when spin_speed
					// crosses a whole number.
					Actor.FrameRate = (int)spin_speed;
					break;
				}
			}
            return base.update();
        }

		public override bool doCollisionDetection() {
			return base.doCollisionDetection();
		}
        public override void OnCollected()
        {
			ID = 15;
			// The flash actor gets a NextActor facing away from the player's side: a player to the
			// right makes it spin left. Setting observer to this routes the coming actor change to
			// spriteChangedActor.
			Actor = Actor.FromPool(JBJGame.Game.actor_weapon_crate_flash);
			Actor.MaxSequences = 4;
			if (JBJGame.Game.player.loc[0] > loc[0]) {
				Actor.NextActor = Actor.FromPool(JBJGame.Game.actor_weapon_crate_spin_left);
			} else {
				Actor.NextActor = Actor.FromPool(JBJGame.Game.actor_weapon_crate_spin_right);
			}
			sprite_icon.Actor.Frame = 1;
			observer = this;
			can_be_collected = false;
            state = STATE_FLASHING;
            spin_speed = max_spin_speed;

			GotPickup got_pickup = new GotPickup(loc[0], loc[1], JBJGame.Game.actor_got_weaponcrate);
			// The GotPickup effect is added one channel below the crate.
			JBJGame.World.Pickups.addSprite(got_pickup, channel-1);
        }

        public Weapon Weapon
        {
			get { return weapon; }
			set { weapon = value; }
        }

		private void OnStopSpinning() {
			// Detaches the observer so further actor changes no longer move the state. Ammo and
			// icon are read again from Weapon.
			observer = null;
			digits_ammo.Display = Weapon.Ammo;
            sprite_icon.Actor = Actor.FromPool(Weapon.Icon);
            sprite_icon.Actor.Frame = 0;
            JBJGame.PopIn(sprite_icon);
            digits_ammo.show();
			if (can_be_collected) {
				ID = 3;
			}
			state = STATE_NORMAL;
		}

		public void spriteDied(Sprite sprite) {}
        public void spriteChangedActor(Sprite sprite, Actor actor) {
			switch (state)
			{
				case STATE_SPINNING : {
					OnStopSpinning();
					break;
				}
				case STATE_FLASHING : {
					// On leaving the flash, the icon and ammo digits are hidden while the crate
					// spins.
					JBJGame.PopOut(sprite_icon, false);
					digits_ammo.hide();
					state = STATE_SPINNING;
					break;
				}
			}		
		}
		/// <summary>
		/// The remaining SpriteObserver members do nothing; pointerEvent returns false.
		/// </summary>
		public bool update(Sprite sprite) { return true; }
		public bool doCollisionDetection(Sprite sprite) {return true;}
		public bool motionEvent(Sprite sprite, com.alremex.meat.motion.Motion motion, Actions action) { return true; }
		public void timerEvent(Sprite sprite, int id) {	}
        public bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y) { return false; }
	}
	
}
