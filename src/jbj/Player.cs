/*
 * Runs the player character that rides a jet board: it switches among riding, jumping off the
 * board, falling, being stunned on the ground and finally dying, and it handles pickups, enemy and
 * projectile hits, and contact with blocks. Each frame doCollisionDetection checks for landing
 * back on the board, drops the player into a fall when a jump leaves the board's span, checks
 * pickups and enemies, runs block collisions and updates the nearest overhead block. The Pushback
 * methods answer contact with a block from each side, and ground contact while falling leads
 * through stun and bouncing to the final death. Death is tracked by one timestamp, time_of_death,
 * which InitStateFalling sets once and IsDead and IsDefinitelyDead read.
 */
using System;
using System.Linq;
using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
	public class Player : Surfer, IEntity
	{		
		/// <summary>
		/// Further names for Character's states: riding the board, and the jump attack in
		/// which the board strikes.
		/// </summary>
		public const int STATE_ALIVE = STATE_RIDING_BOARD;
		/// <summary>
		/// STATE_ACTIVE is the name this class uses for riding; it equals STATE_ALIVE, so a switch
		/// may list only one of the two.
		/// </summary>
		public const int STATE_ACTIVE = STATE_RIDING_BOARD;
		public const int STATE_STRIKING = STATE_JUMPING;
		/// <summary>
		/// STATE_JMP_VERTICAL equals STATE_STRIKING, so being mid-jump and striking are the same
		/// state.
		/// </summary>
		public const int STATE_JMP_VERTICAL = STATE_JUMPING;

		/// <summary>
		/// Indexes of x and y in loc.
		/// </summary>
		private const int SX = 0;
		private const int SY = 1;

		/// <summary>
		/// Created by PushbackUp only once the player is stunned, settled and definitely dead;
		/// while it is non-null the player is in its final death, and OnSpriteDied and TeleportOut
		/// act on it.
		/// </summary>
		internal Sprite sprite_tweetybirds = null;
		/// <summary>
		/// Set the first time a stunned player hits the ground moving downward, so the pair of dust
		/// clouds spawns only once; nothing in this class sets it back.
		/// </summary>
		private bool dusted = false;
		/// <summary>
		/// The y at takeoff. Jump velocity is negative, so y shrinks going up, and loc[SY] &gt;
		/// jump_v in update means the player has dropped below its takeoff height.
		/// </summary>
		private float jump_v = 0.0f;
		/// <summary>
		/// DateTime.MinValue stands for "not dead"; IsDead compares against it.
		/// </summary>
		private DateTime time_of_death = DateTime.MinValue; // Time when player last died, as a stamp

		private int projectile_immunity_counter = int.MaxValue;
		private int max_immunity = 0;

		/// <summary>
		/// Written by CollidedWithProjectile each time a projectile hits.
		/// </summary>
		private IProjectile last_projectile = null;

		/// <summary>
		/// Cash the player held at the moment of death, copied just before OnHealthDepleted sets
		/// Cash to zero.
		/// </summary>
		public int LostCash {
            get; private set;
        }

		/// <summary>
		/// A box under the player's feet that update keeps aligned with the player, so pickups
		/// touching the area below the player also count as collected.
		/// </summary>
		internal Sprite pickup_detector;

		public Player(Board board)
			:base(board, JBJGame.Game.actor_player_surf[0])
		{
			ID = (int)SpriteID.PLAYER;

			// The lookahead sprite and its boundary are set up once here and reshaped every frame
			// by CalculateClosestBlock.
			lookahead = new Sprite();
			lookahead_rect = new MEATRectangle();
			lookahead_cbounds = CollisionBoundary.FromRect(lookahead_rect);
			lookahead.CollisionBoundary = lookahead_cbounds;

			// A 30-frame span converted for the running frame rate.
			max_immunity = JBJGame.Game.ScaleDurationForFrameRate(30);
			projectile_immunity_counter = Int32.MaxValue;

			SurfActor = JBJGame.Game.actor_player_surf;

			// Health and MaxHealth both come from the "shields" stat, so the player starts at full
			// health.
			Health = JBJGame.Game.PlayerState.StatValue("shields");
			MaxHealth = JBJGame.Game.PlayerState.StatValue("shields");

			// is_fair_game is already false, so this assignment does not start the main theme; the
			// theme plays only when timer 136 later turns it true.
			IsFairGame = false;
			time_of_death = DateTime.MinValue;

			// x is -11 and width 22 source pixels, so the box is centered on the sprite's x; with
			// SRC_GRAPHICS_SCALE 2 it spans -22 to +22.
			DrawableRect dr = new DrawableRect(0 - JBJGame.SRC_GRAPHICS_SCALE * 11, 0, JBJGame.SRC_GRAPHICS_SCALE * 22, JBJGame.SRC_GRAPHICS_SCALE * 16);
			// Pickup detection happens under this sprite
			pickup_detector = new Sprite(new Actor(dr));

			// Both the player and its board start hidden.
			hide ();
			board.hide ();
		}
		/// <summary>
		/// Switches to default weapon if player isn't already using it.
		/// </summary>
		public void SwitchToDefaultWeapon() {
			// Kept so that the crate holding the default weapon can be handed the weapon being
			// dropped.
			Weapon old_weapon = Board.Weapon;
			if (Board.Weapon != JetBoard.DefaultWeapon) {
				Board.Weapon = JetBoard.DefaultWeapon;

				// Tops the default weapon up to one full clip; ammo already above a clip is left
				// as is.
				if (Board.Weapon.Ammo < Board.Weapon.ClipSize)
					Board.Weapon.Ammo = Board.Weapon.ClipSize;

				JBJGame.Game.Hud.UpdateWeapon(JetBoard.DefaultWeapon);
				JBJGame.Game.Message.Display("switching to pistol", 120, 30);

				MEAT.Platform.MediaInterface.Play(JBJGame.SFX_CHANGE_WEAPON, 1, JBJGame.SFX_VOLUME_GENERIC);

				// Swap weapon choice on the ground
				for (Sprite sprite = JBJGame.World.Pickups.Root; sprite != null; sprite = sprite.next) {
					if (sprite.ID != (short)SpriteID.WEAPON_CRATE)
						continue;

					WeaponCrate crate = sprite as WeaponCrate;

					if (crate.Weapon == JetBoard.DefaultWeapon) {
						crate.Weapon = old_weapon;
						crate.OnCollected();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Timer 128 starts play and 129 exits the level, each after the base handler runs; 136
		/// only turns on fair game and skips the base handler; any other id goes to the base.
		/// </summary>
		public override void timerEvent(byte id) {
			if (id == 128) {
				base.timerEvent(id);
				Game.InitStatePlaying();
			}
			else if (id == 129) {
				base.timerEvent(id);
				Game.InitStateExitLevel();
				IsFairGame = false;
			}
			else if (id == 136) {
				IsFairGame = true;
				return;
			}
			else
				base.timerEvent(id);
		}

		public override bool update() {
			// While jumping, once the player is below takeoff height and its collision box lies
			// fully left or right of the board's, the fall animation is shown even before
			// doCollisionDetection changes the state.
			if (State == STATE_JMP_VERTICAL && loc[SY] > jump_v)
				if (CLeft > Board.CRight || CRight < Board.CLeft)
					Actor = Game.actor_player_fall;

			// A falling player already moving down falls at twice board gravity.
			if (State == STATE_FALLING && VMotion.Velocity > 0)
				motion_v.Acceleration = Game.BOARD_GRAVITY * 2;

			// The detector is moved after the base update so it tracks this frame's new position,
			// with its top on the player's bottom.
			bool super = base.update();

			pickup_detector.loc[SX] = loc[SX];
			pickup_detector.Top = Bottom;

			return super;
		}

		public override void OnSpriteDied() {
			// Only after the final death (birds present) does the player's own sprite die with
			// them.
			if (sprite_tweetybirds != null) {
				sprite_tweetybirds.kill();
				base.kill();
			}
		}

		public override void OnTeleportedIn() {
			base.OnTeleportedIn();

			// Paired with StopBaiterTimer in InitStateFalling: the timer runs while the player is
			// in play and stops when it starts to fall.
			JBJGame.World.AttackWave.StartBaiterTimer();
		}

		public void Jump(float h_velocity) {
			State = STATE_JMP_VERTICAL;

			// Stores the takeoff y that update compares against.
			jump_v = loc[SY];

			// Completely override previous motion
			VMotion = motion_v;
			// Upward speed is half the board's maximum vertical speed; negative is up.
			VMotion.Velocity = 0 - JBJGame.Game.BOARD_MAX_V_VELOCITY / 2;

			// The magnitude is taken so that a leftward (negative) h_velocity still gets a
			// positive cap.
			motion_h.MaxVelocity = Math.Abs(h_velocity);
			motion_h.Velocity = h_velocity;

			// (Re)start animation
			Game.actor_player_jump_up.replay(true);
			Game.actor_player_jump_hold.replay(true);
			Game.actor_player_jump_down.replay(true);
			Game.actor_player_land.replay(true);

			Actor = Game.actor_player_jump_up;
		}

		public void StartThrustSound() {
			// No thrust sound once the player has died.
			if (IsDead)
				return;

			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_THRUST, 0, JBJGame.SFX_VOLUME_THRUST);
		}

		public void InitStateFalling() {
			// Placed before the early return so that the timer is stopped on every call, even when
			// the player is already falling.
			JBJGame.World.AttackWave.StopBaiterTimer();

			if (State == STATE_FALLING)
				return;

			// IsDead is still false on the first call, so the lost-life sound and song play once
			// per death.
			if (!IsDead) {
				MEAT.Platform.MediaInterface.Play(JBJGame.SFX_LOST_LIFE, 1, JBJGame.SFX_VOLUME_GENERIC);
				JBJGame.Game.PlaySongAsFX(JBJGame.SONG_LOST_LIFE, 1);
			}

			// Only the first call stamps the death time; IsDefinitelyDead measures from that first
			// stamp.
			if (time_of_death == DateTime.MinValue)
				time_of_death = DateTime.Now;

			// Sets the health field directly rather than through the Health property.
			if (Health > 0)
				health = 0;

			State = STATE_FALLING;
			Actor = Game.actor_player_fall;

			// A null VMotion means the board is carrying the player, so the player's own motion_v
			// takes over from rest; mid-jump the existing velocity is kept.
			if (VMotion == null){ // If we are indeed jumping
				VMotion = motion_v; // Override previous (copied) motion
				motion_v.Velocity = 0; // Start at 0 since we're at/near peak
			}
			motion_v.Acceleration = Game.BOARD_GRAVITY * 2; // Fall fast!

			// Releases the jump lock and both board thrusts and stops the thrust sound, so the
			// board no longer acts on player input.
			JetBoard.JumpLock = false;
			Board.HorizontalThrustActive = false;
			Board.VerticalThrustActive = false;

			MEAT.Platform.MediaInterface.Stop(JBJGame.SFX_THRUST);
		}

		/// <summary>
		/// Only acts on a stunned player: it pops up slightly, by one source pixel per frame of
		/// velocity, and falls back under normal gravity. TakeDamage calls it when health is
		/// already below 1.
		/// </summary>
		public void ComedyDeathSpin(float amount) {
			if (State != STATE_STUNNED)
				return;

			State = STATE_FALLING;
			Actor = Game.actor_player_fall;

			if (VMotion == null){ // If we are indeed jumping
				VMotion = motion_v; // Override previous (copied) motion
			}
			motion_v.Velocity = 0-JBJGame.SRC_GRAPHICS_SCALE;
			motion_v.Acceleration = Game.BOARD_GRAVITY;
		}

		public void InitStateStunned() {
			// Clears the bloodstain before switching to the stunned pose.
			JBJGame.Game.RemoveBloodstain();
			Actor = Game.actor_player_stun_hold;
			State = STATE_STUNNED;
		}

		public void LoseBoardMidJump(float v) {
			// The player keeps moving sideways on its own motion with air friction, and the jump
			// lock is released.
			motion_h.Velocity = v;
            motion_h.Friction = Game.BOARD_AIR_FRICTION_H; // Add friction to mid-air movement
            HMotion = motion_h;
			JetBoard.JumpLock = false;
		}
		
		// Produce another update, but for our h_motion
		// Used to carry state information when we catch the board
		internal override bool update(byte time_stamp) {
			// Each call scales horizontal velocity by the air friction factor; with a factor of
			// 0.9, 10 becomes 9, then 8.1.
			if (HMotion != null){
				HMotion.Velocity *= JBJGame.Game.BOARD_AIR_FRICTION_H;
			}
			return base.update(time_stamp);
		}

		public override void OnHealthDepleted() {
			// Removes the birds so that a later ground contact can start a fresh final death.
			if (sprite_tweetybirds != null){
				sprite_tweetybirds.kill();
				sprite_tweetybirds = null;
			}
			// InitStateFalling runs first, and the velocities it set are then replaced: a small
			// upward pop of GRID_SIZE/12 and a sideways kick opposite the board at half its speed,
			// so a board moving at 8 sends the player at -4.
			InitStateFalling();

			motion_v.Velocity = 0-(ArcadeGame.GRID_SIZE / 12f);
			motion_h.Velocity = 0 - (Board.HMotion.Velocity / 2);

			HMotion = motion_h;

			// Cash is saved into LostCash before it is set to zero; then a life is taken and the
			// player state is saved.
			LostCash = JBJGame.Game.Cash;

			JBJGame.Game.Lives--;
			JBJGame.Game.Cash = 0;
			JBJGame.Game.SavePlayerState();
		}

		public void GotEnemyBoard(Board board) {
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_BOARD, 1, JBJGame.SFX_VOLUME_GENERIC);
			JBJGame.Game.Message.Display("nice catch!", 60, 60);

			// The caught board's weapon type selects the player's own stored weapon of that type.
			Type weaponType = board.Weapon.GetType();
			Weapon w = JBJGame.Game.GetWeaponFromPlayerState(weaponType);

			// A locked weapon is unlocked, saved and offered as a crate through AddWeaponCrate.
			if (w.Locked) {
				MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UNLOCK_WEAPON, 1, JBJGame.SFX_VOLUME_GENERIC);

				w.Locked = false;
				JBJGame.Game.SavePlayerState();
				JBJGame.Game.Message.Display("unlocked " + w.Name, 120, 10);
				JBJGame.Game.AddWeaponCrate(w);
			}
			else if (board.Weapon != w) {
				bool has_crate = false;

				//Check if we already have one of these crates waiting to spawn
				for (Sprite i = JBJGame.World.Pickups.Root; i != null; i = i.next) {
					if (i.ID != (short)SpriteID.WEAPON_CRATE)
						continue;

					WeaponCrate c = i as WeaponCrate;
					if (c.Weapon == w) {
						has_crate = true;
						break;
					}
				}

				if (!has_crate) {
					WeaponCrate wc = new WeaponCrate(w);
					// The crate starts at the top of the world with x random within one screen
					// width around the player; with GameWidth 320 and player x 1000 it lands
					// between 840 and 1159 before ToOnscreenLocation adjusts it.
					wc.Bottom = 0;
					wc.loc[SX] = loc[SX] - MenuMovie.GameWidth / 2 + Movie.randRange(MenuMovie.GameWidth);
					wc.loc[SX] = JBJGame.World.ToOnscreenLocation(wc.loc[SX]);
					JBJGame.World.Pickups.addSprite(wc);
				}
			}

			Weapon ipw = Board.Weapon;

			// Ammo at int.MaxValue is treated as unlimited; then nothing more happens, and the
			// enemy board is neither killed nor exploded.
			if (Board.Weapon.Ammo < int.MaxValue) {
				// A catch adds one clip of ammo and 10 health and destroys the enemy board.
				Board.Weapon.Ammo += Board.Weapon.ClipSize;

				Health += 10f;
				JBJGame.Game.Hud.UpdateWeapon(ipw);

				board.kill();
			} else {
				return;
			}

			Explosions.GotBoard(board.loc[SX], board.loc[SY]);
		}

		public void GotPickup(Pickup pickup) {
			// Every case that has no effect returns before OnCollected, so a pickup that can't be
			// used stays in the world; IDs with no case are collected with no effect.
			switch (pickup.ID) {
				case (short)SpriteID.FRUIT_CHERRY:
				case (short)SpriteID.FRUIT_STRAWBERRY:
					// Fruit cherries and strawberries are never collected here.
					return; //These are score values - only time we get these is from AttackWave
				case (short)SpriteID.HEALTH_SMALL:
					if (Health < MaxHealth) {
						Health += 10f;
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_MINIHEALTH, 1, JBJGame.SFX_VOLUME_GENERIC);

					} else {
						return;
					}
					break;
				case (short)SpriteID.HUD_ROCKET:
					if (JBJGame.Game.Rockets < JBJGame.Game.MaxRockets) {
						JBJGame.Game.Rockets++;
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_ROCKET, 1, JBJGame.SFX_VOLUME_GENERIC);
					}
					else{
						return;
					}
					break;
				case (short)SpriteID.CASH_1:
					JBJGame.Game.Cash += 1;
					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_COIN_1, 1, JBJGame.SFX_VOLUME_GENERIC);
					JBJGame.Game.AddFloatingDigits(pickup.loc[SX], pickup.loc[SY], 1);
					break;
				case (short)SpriteID.CASH_5:
					JBJGame.Game.Cash += 5;
					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_COIN_5, 1, JBJGame.SFX_VOLUME_GENERIC);
					JBJGame.Game.AddFloatingDigits(pickup.loc[SX], pickup.loc[SY], 5);
					break;
				case (short)SpriteID.CASH_10:
					JBJGame.Game.Cash += 10;
					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_COIN_10, 1, JBJGame.SFX_VOLUME_GENERIC);
					JBJGame.Game.AddFloatingDigits(pickup.loc[SX], pickup.loc[SY], 10);
					break;
				case (short)SpriteID.CASH_50:
					JBJGame.Game.Cash += 50;
					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_COIN_50, 1, JBJGame.SFX_VOLUME_GENERIC);
					JBJGame.Game.AddFloatingDigits(pickup.loc[SX], pickup.loc[SY], 50);
					break;
				case (short)SpriteID.CASH_100:
					JBJGame.Game.Cash += 100;
					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_COIN_100, 1, JBJGame.SFX_VOLUME_GENERIC);
					JBJGame.Game.AddFloatingDigits(pickup.loc[SX], pickup.loc[SY], 100);
					break;
				case (short)SpriteID.WEAPON_AMMO_LARGE:
					Weapon w = Board.Weapon;
					if (w.Ammo < Int32.MaxValue) {
						w.Ammo += w.ClipSize * 3;
						JBJGame.Game.Hud.UpdateWeapon(w);

						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BUBBLE, 1, JBJGame.SFX_VOLUME_GENERIC);
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_AMMO, 1, JBJGame.SFX_VOLUME_GENERIC);
					}
					else{
						return;
					}
					break;
				case (short)SpriteID.WEAPON_AMMO:
					w = Board.Weapon;
					if (w.Ammo < Int32.MaxValue) {
						w.Ammo += w.ClipSize;
						JBJGame.Game.Hud.UpdateWeapon(w);

						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_MINIAMMO, 1, JBJGame.SFX_VOLUME_GENERIC);
					}
					else{
						return;
					}
					break;
				case (short)SpriteID.FRUIT_GRAPE: //One Up
					// Below the life cap a grape gives an extra life; at the cap it gives 500 cash
					// instead.
					if (JBJGame.Game.Lives < JBJGame.Game.PlayerState.MaxLives) {
						JBJGame.Game.Lives++;
						JBJGame.Game.Message.Display("extra life", 90, 20);

						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BUBBLE, 1, JBJGame.SFX_VOLUME_GENERIC);
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_LIFE, 1, JBJGame.SFX_VOLUME_GENERIC);
					} else {
						JBJGame.Game.Cash += 500;
						JBJGame.Game.Message.Display("cash bonus", 90, 20);

						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_COIN_100, 1, JBJGame.SFX_VOLUME_GENERIC);
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BUBBLE, 1, JBJGame.SFX_VOLUME_GENERIC);
						JBJGame.Game.AddFloatingDigits(pickup.loc[SX], pickup.loc[SY], 100);
					}
					break;
				case (short)SpriteID.HEALTH_LARGE:
					if (Health < MaxHealth) {
						Health += 50f;
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BUBBLE, 1, JBJGame.SFX_VOLUME_GENERIC);
						MEAT.Platform.MediaInterface.Play(JBJGame.SFX_PICKUP_HEALTH, 1, JBJGame.SFX_VOLUME_GENERIC);

					} else {
						return;
					}
					break;
				case (short)SpriteID.WEAPON_CRATE:
					// A crate must overlap the player or board themselves; touching only
					// pickup_detector is not enough.
					if (!CollidesWithRect(pickup) && !Board.CollidesWithRect(pickup)) {
						return;
					}
					// A crate still moving vertically can't be taken.
					if (pickup.VMotion.Velocity != 0) {
						return; //Pickup was thrown carelessly.
					}

					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_CHANGE_WEAPON, 1, JBJGame.SFX_VOLUME_GENERIC);

					//Swap positions so that the hoverboard's weapon is on the ground. This is a get-in-get-out mechanism
					//to prevent the player from standing on the ground, cycling through the crates to crazy weapons.
					Weapon swap = Board.Weapon;
					// The board's weapon and the crate's are swapped, so the crate on the ground
					// then holds the board's old weapon.
					Board.Weapon = (pickup as WeaponCrate).Weapon;
					(pickup as WeaponCrate).Weapon = swap;

					Game.Hud.UpdateWeapon(Board.Weapon);
					break;
			}

			pickup.OnCollected ();
		}

		/// <summary>
		/// Setting it from false to true starts the main theme; any other change only stores the
		/// value.
		/// </summary>
		public bool IsFairGame {
			get {
				return is_fair_game;
			}
			set {
				if (value == true && is_fair_game == false) {
					JBJGame.Game.PlayMainTheme ();
				}
				is_fair_game = value;
			}
		}

		private bool is_fair_game = false;

		public override bool drawToScreen(float h, float v, Graphics g)
		{
			return base.drawToScreen(h, v, g);
		}

		public override bool doCollisionDetection()
		{
			// Land on board if we touch it!
			if (this.VMotion != null && State == STATE_JMP_VERTICAL && LastCBottom <= Board.old_loc[SY] - JBJGame.SRC_GRAPHICS_SCALE && CBottom >= Board.old_loc[SY] - JBJGame.SRC_GRAPHICS_SCALE && 
                loc[SX] > Board.CLeft && loc[SX] <= Board.CRight) {
				// Clearing both motions leaves positioning to the board, which CatchPlayer takes
				// over.
				VMotion = null;
				HMotion = null;

				JetBoard.CatchPlayer();
				Game.actor_player_land.replay(true);
				Actor = Game.actor_player_land;
				motion_v.Acceleration = Game.BOARD_GRAVITY;
			} 

			// A jump that ends fully outside the board's horizontal span turns into a fall.
			switch (State) {
				case STATE_JMP_VERTICAL:
					if (CLeft > Board.CRight || CRight < Board.CLeft) {
						InitStateFalling ();
					}

					break;
			}

			// Pickups and enemies count only while riding or jumping, not while falling or
			// stunned.
			switch (State) {
				case STATE_ACTIVE:
				case STATE_JMP_VERTICAL:
					CheckCollisionsWithEnemiesAndPickups();
					break;
			}

			// Block collisions run in all four movement states.
			switch (State) {
				case STATE_ACTIVE:
				case STATE_JMP_VERTICAL:
				case STATE_FALLING:
				case STATE_STUNNED:
					Block.CheckCollisions(this);

					break;
			}

            CalculateClosestBlock();

			return base.doCollisionDetection();
		}

		private void CheckCollisionsWithEnemiesAndPickups(){
			// At most one pickup is collected per frame, because the loop stops at the first hit.
			// Sprites with ID 0 or below are skipped.
			for (Sprite i = JBJGame.World.Pickups.Root; i != null; i = i.next) {
				if (!(i is Pickup)) continue;
				if (i.ID <= 0) continue;
				
				if (i.CollidesWithRect(this) || i.CollidesWithRect(pickup_detector)) {
					GotPickup((Pickup)i);
					break;
				}
			}

			// Enemies are checked only while the board carries the player.
			if (!Board.CarryingRider) // We will actually get the last enemy that's trying to kill us while we're dead.
				return;

			// The loop stops as soon as the player dies, and at most one enemy is handled per
			// frame.
			for (Sprite i = JBJGame.World.Enemies.Root; i != null && !IsDead; i = i.next) {
				// Projectiles are handled directly by Projectile class
				IEnemy ienemy = i as IEnemy;
				// Enemies that deal no damage and teleporting characters are skipped.
				if (ienemy == null || ienemy.DamageInflicted <= 0)
					continue;

                Character ic = i as Character;
                if (ic != null && ic.IsTeleporting)
                    continue;

				if (i.CollidesWithRect(this)){
					// When the first overlapping enemy has collisions with the player turned off,
					// the loop ends with no effect.
					if (ienemy.PlayerCollisionsDisabled)
						break; // If this happens on the first found enemy I'd be real upset

					if (ic != null && State == STATE_ACTIVE) { //Dog walking exploit fix
						// Velocities are swapped, scaled by the mass ratio, using the player's
						// Mass and not the board's. With board velocity 4, enemy -2, player mass 1
						// and enemy mass 2, the board gets -4 and the enemy 2.
						Motion m1 = Board.HMotion;
						Motion m2 = Board.VMotion;

						if (m1 != null && ic.HMotion != null) {
							float v1 = m1.Velocity;
							float v2 = ic.HMotion.Velocity;

							m1.Velocity = v2 * ic.Mass / Mass;
							ic.HMotion.Velocity = v1 * Mass / ic.Mass;
						}

						if (m2 != null && ic.VMotion != null) {
							float v1 = m2.Velocity;
							float v2 = ic.VMotion.Velocity;

							m2.Velocity = v2 * ic.Mass / Mass;
							ic.VMotion.Velocity = v1 * Mass / ic.Mass;
						}
					}

					ienemy.CollidedWithPlayer(this);
					break;
				} else {
					// An enemy the player is not touching has its disabled flag cleared, so it can
					// hit again once apart. Only enemies earlier in the list than the first hit
					// are reached.
					ienemy.PlayerCollisionsDisabled = false;
				}
			}
		}

		public override void OnRemovedFromScene()
		{
			base.OnRemovedFromScene ();
		}

		public override void TakeDamage(float amount)
		{
            // Non-positive damage is ignored, so the TakeDamage(0) call from
            // CollidedWithProjectile has no effect.
            if (IsTeleporting || amount <= 0)
                return;

			// Damage arriving when health is already below 1 triggers the death spin, which only
			// acts if the player is stunned.
			if (Health < 1)
				ComedyDeathSpin (1);

			base.TakeDamage(amount);
			// The shake scales with four times the damage, and the damage sound plays only if the
			// player survives the hit.
			if (Health > 0)
                JBJGame.Game.ImpactEffect(amount*4, amount*4, true, true, JBJGame.audio_take_damage);
			else
				JBJGame.Game.ImpactEffect(amount*4, amount*4, true, true, null);
		}

		public bool PushbackLeft(Block block) {
			// Falling or stunned players lose horizontal speed; a jumping player also gets its own
			// horizontal motion back and its jump lock released.
			switch (State) {
				case STATE_FALLING:
				case STATE_STUNNED:
					JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
					motion_h.Velocity = 0.0f;
					break;
				case STATE_JMP_VERTICAL:
					JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
					motion_h.Velocity = 0.0f;
					HMotion = motion_h;
					JetBoard.JumpLock = false;
					break;
				case STATE_ACTIVE:
					// While riding, only a block that misses the board (so it hits the player's
					// body) counts. A board moving no faster than 8 times its acceleration is
					// stopped flush against the block, so with acceleration 0.5 the limit is 4;
					// anything faster knocks the player off.
					if (block.CollidesWithRect(Board) == false){
						JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
						if (Math.Abs(Board.HMotion.Velocity) <= Math.Abs(((MoveBy)Board.HMotion).Acceleration) * 8) {
							Board.HMotion.Velocity = 0.0f;
							Board.CRight = block.CLeft;
							Board.PositionRider();
						} else {
							InitStateFalling();
							motion_h.Velocity = 0.0f;
							HMotion = motion_h;
						}
					}
					break;
			}
			return true;
		}
		/// <summary>
		/// Matches PushbackLeft except that, while riding, a block touching the board returns false
		/// instead of true.
		/// </summary>
		public bool PushbackRight(Block block) {
			switch (State) {
				case STATE_FALLING:
				case STATE_STUNNED:
					JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
					motion_h.Velocity = 0.0f;
					break;
				case STATE_JMP_VERTICAL:
					JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
					motion_h.Velocity = 0.0f;
					HMotion = motion_h;
					JetBoard.JumpLock = false;
					break;
				case STATE_ACTIVE:
					if (block.CollidesWithRect(Board) == false){
						JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
						if (Math.Abs(Board.HMotion.Velocity) <= Math.Abs(((MoveBy)Board.HMotion).Acceleration) * 8) {
							Board.HMotion.Velocity = 0.0f;
							Board.CLeft = block.CRight;
							Board.PositionRider();
						} else {
							InitStateFalling();
							motion_h.Velocity = 0.0f;
							HMotion = motion_h;
						}
					} else {
						return false;
					}
					break;
			}
			return true;
		}
		public bool PushbackUp(Block block) {
			// The ceiling and blocks met while riding are ignored, and both return false.
			if (block == JBJGame.World.Ceiling)
				return false;

			switch (State) {
				case STATE_ACTIVE:
					return false; //Below player, irrelevant
				case STATE_FALLING:
				case STATE_JMP_VERTICAL:
				case STATE_STUNNED:
					//An Impact simulates dust kicking up from us hitting the floor
					if (sprite_tweetybirds == null)
						JBJGame.Game.ImpactEffect (Math.Abs (motion_h.Velocity), Math.Abs (motion_v.Velocity));
					// Each ground contact cuts horizontal speed to a quarter, and speed below one
					// source pixel snaps to zero.
					motion_h.Velocity *= 0.25f;

					//Can't slide forever...
					//We're done changing position, round off
					if (Math.Abs(motion_h.Velocity) < JBJGame.SRC_GRAPHICS_SCALE) {
						motion_h.Velocity = 0.0f;
					}

					if (State != STATE_STUNNED) {
						// InitStateFalling may zero the velocity, so it is saved and restored for
						// the bounce below, and then the player becomes stunned.
						float record_v = motion_v.Velocity;
						InitStateFalling();
						motion_v.Velocity = record_v;
						InitStateStunned ();
						JBJGame.AddDustCloud (loc [0], block.CTop, 8, (JBJGame.SRC_GRAPHICS_SCALE / 8.0f));
					}
					else if(motion_v.Velocity > 0 && dusted == false) {
						MoveBy x;
						// Two dust clouds move apart from the player's edges; a random pick
						// decides which side gets the slightly larger cloud.
						if (Movie.randRange(2) == 0){
							Sprite d1 = JBJGame.AddDustCloud(CRight, block.CTop, 4, (JBJGame.SRC_GRAPHICS_SCALE / 12.0f));
							x = MoveBy.FromPool();
							x.Velocity = JBJGame.SRC_GRAPHICS_SCALE / 10.0f;
							d1.HMotion = x;
							
							Sprite d2 = JBJGame.AddDustCloud(CLeft, block.CTop, 4, (JBJGame.SRC_GRAPHICS_SCALE / 10.0f));
							x = MoveBy.FromPool();
							x.Velocity = 0 - JBJGame.SRC_GRAPHICS_SCALE / 10.0f;
							d2.HMotion = x;
						} else {
							Sprite d2 = JBJGame.AddDustCloud(CLeft, block.CTop, 4, (JBJGame.SRC_GRAPHICS_SCALE / 12.0f));
							x = MoveBy.FromPool();
							x.Velocity = 0 - JBJGame.SRC_GRAPHICS_SCALE / 10.0f;
							d2.HMotion = x;
							
							Sprite d1 = JBJGame.AddDustCloud(CRight, block.CTop, 4, (JBJGame.SRC_GRAPHICS_SCALE / 10.0f));
							x = MoveBy.FromPool();
							x.Velocity = JBJGame.SRC_GRAPHICS_SCALE / 10.0f;
							d1.HMotion = x;
						}

						dusted = true;
					}

					if (
						motion_v.Velocity > JBJGame.Game.BOARD_GRAVITY) { // Boards accelerate
						motion_v.Velocity = 0 - motion_v.Velocity;
						motion_v.Velocity *= JBJGame.Game.BOARD_GROUND_FRICTION_V;
						if (motion_v.Velocity < 0 - JBJGame.Game.BOARD_GRAVITY)
							JetBoard.AddDustParticles(block.CTop, 5);
						// Once the bounce is weaker than -1 and there is no sideways motion, the
						// player comes to rest.
						if (motion_v.Velocity >= -1.0f) {
							if (HMotion == null || HMotion.Velocity == 0.0f) { // If Board on block is motionless or not on ground
								motion_v.Velocity = 0;

								// A settled, stunned player shown in the stun-hold pose that has
								// been dead long enough gets the birds, placed three source pixels
								// to the left when flipped and to the right otherwise, and the
								// game moves to lost-life.
								if (sprite_tweetybirds == null && State == STATE_STUNNED && actor == Game.actor_player_stun_hold && IsDefinitelyDead) { // Add birds and die!
									motion_v.Acceleration = 0.0f;
									sprite_tweetybirds = new Sprite(Game.actor_player_tweetybirds);
									sprite_tweetybirds.loc[0] = loc[0];
									if (FlipHorizontal)
										sprite_tweetybirds.loc[0] -= JBJGame.SRC_GRAPHICS_SCALE * 3;
									else
										sprite_tweetybirds.loc[0] += JBJGame.SRC_GRAPHICS_SCALE * 3;
									sprite_tweetybirds.Bottom = CTop;
									JBJGame.World.Pickups.addSprite(sprite_tweetybirds);

									JBJGame.Game.InitStateLostLife();
								}
							} 
						}
						
					}
					
					
					break;
			}
			
			return true;
		}
		public bool PushbackDown(Block block) {
			// A dead player ignores ceilings.
			if (IsDead){
				return false;
			}

			switch (State) {
				case STATE_ACTIVE:
					// While riding, the board is moved down until the player's top meets the
					// block's bottom, vertical speed is turned downward and cut to a quarter, and
					// vertical thrust is blocked for 100 ms.
					Board.CTop = block.CBottom + (CBottom - CTop);
					Board.VMotion.Velocity = Math.Abs(Board.VMotion.Velocity); //If you hit your head, go through
					Board.VMotion.Velocity *= 0.25f; //Cool down quickly
					Board.DisableVThrust(TimeSpan.FromMilliseconds(100));

					// The thrust sound stops unless horizontal thrust is still active.
					if (Board.HorizontalThrustActive == false) {
						MEAT.Platform.MediaInterface.Stop(JBJGame.SFX_THRUST);
					}
					break;
				case STATE_JMP_VERTICAL:
					// A jumping player that hits its head loses its vertical speed.
					motion_v.Velocity = 0.0f;
					break;
			}
			return true;
		}

		public override void kill()
		{
			base.kill ();
		}

		public override void TeleportOut ()
		{
			// The birds and health bar are hidden and collisions are turned off before the base
			// teleport runs.
			if (sprite_tweetybirds != null)
				sprite_tweetybirds.hide ();
			healthbar.hide ();
			
			setFlag(CHECK_COLLISIONS, false);

			base.TeleportOut ();
		}

		public bool IsFalling {
			get {
				// Stunned counts as falling.
				return (State == Player.STATE_FALLING) || (State == Player.STATE_STUNNED);
			}
		}

		public override bool AutoHideHealthBar {
			get {
				return true;
			}
		}

		public JetBoard JetBoard {
			get {
				return Board as JetBoard;
			}
		}

		public DateTime TimeOfDeath {
			get {
				return time_of_death;
			}
		}

		public bool IsDead {
			get {
				// True from the first InitStateFalling onward; nothing in this class clears the
				// stamp.
				return (TimeOfDeath > DateTime.MinValue);
			}
		}

		public bool IsDefinitelyDead {
			get {
				// Dead for at least ENEMY_AGGRESSION_TIMEOUT; PushbackUp requires this before
				// adding the birds.
				return IsDead && (DateTime.Now - TimeOfDeath >= JBJGame.ENEMY_AGGRESSION_TIMEOUT);
			}
		}

        private Sprite lookahead;
        private MEATRectangle lookahead_rect;
        private CollisionBoundary lookahead_cbounds;

        public Block ClosestBlock { get; private set; }
        private void CalculateClosestBlock() {
            // The lookahead box is one screen in size, centered on the player, and becomes the
            // Segment target.
            lookahead_rect.Width = MenuMovie.GameWidth;
            lookahead_rect.Height = MenuMovie.GameHeight;
            lookahead_rect.X = loc[SX] - MenuMovie.GameWidth / 2;
            lookahead_rect.Y = loc[SY] - MenuMovie.GameHeight / 2;
            lookahead_cbounds.CopyFromRect(lookahead_rect);

            Segment.Target = lookahead;

            ClosestBlock = null;
            float closest_block_dist = float.MaxValue;
            // Picks the block whose x is nearest the player's x, skipping the ground, the ceiling
            // and any block whose top is not above the board's top. Ties keep the earlier block,
            // and with no candidates the result is null.
            foreach (Block b in Block.AllBlocks) {
                if (b == JBJGame.World.Ground || b == JBJGame.World.Ceiling || b.Top >= Board.Top)
                    continue;
                float d = Math.Abs(b.loc[SX] - loc[SX]);
                if (d < closest_block_dist) {
                    ClosestBlock = b;
                    closest_block_dist = d;
                }
            }
        }

		// Why isn't this in Surfer?
		public void CollidedWithProjectile(IProjectile p) {
			if (IsTeleporting)
				return;


			// Damage applies only while alive and riding; otherwise TakeDamage(0) does nothing,
			// but the projectile is still notified and recorded.
			if (IsDead == false && Board.CarryingRider) {
				TakeDamage(p.DamageInflicted);
			} else {
				TakeDamage(0);
			}

			p.OnCollidedWithEnemy(this);

			last_projectile = p;

			// While riding, a projectile with mass pushes the board by its velocity times the mass
			// ratio; a projectile of mass 1 moving at 8 against player mass 4 adds 2.
			if (p.Mass > 0 && State == STATE_ACTIVE) {
				Motion my_hmotion = Board.HMotion;
				Motion my_vmotion = Board.VMotion;

				if (my_hmotion != null && p.Sprite.HMotion != null) {
					my_hmotion.Velocity += p.Sprite.HMotion.Velocity * p.Mass / Mass;
				}
				if (my_vmotion != null && p.Sprite.VMotion != null) {
					my_vmotion.Velocity += p.Sprite.VMotion.Velocity * p.Mass / Mass;
				}
			}
		}
	}
}
