/*
 * A pistol bullet sprite that moves horizontally at the pistol's velocity, wraps across the world
 * width, and explodes when it reaches its range or hits a block, enemy or player. While active,
 * update wraps its position and, past six ninths of the range, swaps frames and lowers damage.
 * Explode records an expiry point, emits particles, turns off collision checks and starts a decay.
 * drawToScreen draws a tinted trail behind the bullet and, after the explosion, lets the trail run
 * up to the expiry point.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.meat.motion;

namespace com.alremex.jbj
{
	public class PistolBullet : com.alremex.meat.Sprite, IProjectile, IEntity
	{
		private com.alremex.meat.motion.MoveBy h_motion;
		private float initial_offset, current_offset;
		private int state;
		private int particles_out;
		private bool make_inactive;
		private float spawn_x, spawn_y;
		private float expiry_x, expiry_y;
		private float offset_multiplier = 1.1f;
		private const int STATE_ACTIVE = 0;
		private const int STATE_INACTIVE = 1;
		private int max_damage;

		public PistolBullet(float x, float y, com.alremex.meat.Directions d, Pistol p)
			: base(x, y, JBJGame.Game.actor_pistol_bullet[0])
		{
			ID = 1;
			Tint = JBJGame.color_light;
			
			h_motion = com.alremex.meat.motion.MoveBy.FromPool();
			
			DamageInflicted = p.Damage;
			max_damage = DamageInflicted;

			switch (d)
			{
				case com.alremex.meat.Directions.Left:
					h_motion.Velocity = -p.HVelocity;
					break;

				case com.alremex.meat.Directions.Right:
					h_motion.Velocity = p.HVelocity;
					FlipHorizontal = true;
					break;
			}

			HMotion = h_motion;

			// The trail offset points against the velocity, so the trail is drawn behind the
			// bullet. For velocity 5, each frame adds -0.5 to the offset, and the start position
			// moves back by 5.
			initial_offset = -h_motion.Velocity * 0.1f;
			loc[0] -= h_motion.Velocity;

			spawn_x = loc[0];
			spawn_y = loc[1];

			state = STATE_ACTIVE;

			TrackPreviousCollisionBounds = true;
			ResetPreviousPosition();

			Range = p.Range;
		}

		public override bool update()
		{
			if (state == STATE_ACTIVE && Math.Abs(loc[0] - spawn_x) >= Range)
			{
				Explode();
			}

			if (state == STATE_ACTIVE)
			{
				// Spawn and expiry move by the same world width as the position, so the range
				// distance stays correct after a wrap.
				if (loc[0] < 0)
				{
					loc[0] += JBJGame.World.Width;
					expiry_x += JBJGame.World.Width;
					spawn_x += JBJGame.World.Width;
					ResetPreviousPosition();
				}
				else if (loc[0] > JBJGame.World.Width)
				{
					loc[0] -= JBJGame.World.Width;
					expiry_x -= JBJGame.World.Width;
					spawn_x -= JBJGame.World.Width;
					ResetPreviousPosition();
				}
				
				UpdateForRange();
			}

			return base.update();
		}

		private void UpdateForRange()
		{
			float distance = Math.Abs(loc[0] - spawn_x);

			// For Range 90 the margin is 10, so a distance of 75 picks frame 2.
			float margin = Range / 9;
			if (distance > margin * 8)
			{
				Actor = JBJGame.Game.actor_pistol_bullet[3];

				AdjustDamage();
			}
			else if (distance > margin * 7)
			{
				Actor = JBJGame.Game.actor_pistol_bullet[2];

				AdjustDamage();
			}
			else if (distance > margin * 6)
			{
				Actor = JBJGame.Game.actor_pistol_bullet[1];

				AdjustDamage();
			}

		}

		private void AdjustDamage()
		{	
			// This works out to 2 - 2·distance/Range. It is only called past 6/9 of the range, so
			// the value is at most 2/3. For max damage 30, Range 90 and distance 75, the damage is
			// 10.
			float multiplier = ((Math.Abs(loc[0] - spawn_x) - (Range / 2)) / (Range / 2));
			multiplier = 1f - multiplier;

			DamageInflicted = (int)Math.Round(max_damage * multiplier);

			if (DamageInflicted < 1)
			{
				DamageInflicted = 1;
			}
		}

		public override bool drawToScreen(float h, float v, com.alremex.meat.Graphics g)
		{
			bool act = false;
			float off = current_offset;
			off = current_offset * 4;

			float x_diff = h - loc[0];
			float y_diff = v - loc[1];

			// Four trail copies use palette entries 3 to 6, at offsets of 4, 3, 2 and 1 times
			// current_offset.
			for (int i = 0; i <= 3; i++)
			{
				g.Tint = JBJGame.palette[i + 3];
				if (state == STATE_ACTIVE)
				{
					base.drawToScreen(h + off, v, g);
					act = true;
				}
				else
				{
					// After the explosion, a copy keeps drawing until its offset position passes
					// the expiry point.
					if ((HMotion.Velocity < 0 && (loc[0] + off) >= expiry_x) || (HMotion.Velocity > 0 &&  (loc[0] + off) <= expiry_x))
					{
						base.drawToScreen(h + off, v, g);
						act = true;
					}
					else
					{
						// particles_out lets each spent copy draw at the expiry point in turn, one
						// copy per frame.
						if (particles_out == (i + 1))
						{
							base.drawToScreen(expiry_x + x_diff, expiry_y + y_diff, g);
							particles_out++;
						}
					}
				}

				off -= current_offset;
			}

			// False is returned once no trail copy drew.
			if (! act)
			{
				return false;
			}

			g.Tint = JBJGame.palette[7];
			if (state == STATE_ACTIVE)
			{
				// Each active frame lengthens the trail by one more step of initial_offset.
				current_offset += initial_offset;
				base.drawToScreen(h, v, g);
			}
			else
			{
				if (particles_out == 0)
				{
					base.drawToScreen(expiry_x + x_diff, expiry_y + y_diff, g);
					particles_out++;
				}
			}

			return true;
		}

		public float Mass
		{
			get { return 0.1f; }
		}

		public float Range { get; set; }

		public int DamageInflicted { get; private set; }

		public Sprite Sprite
		{
			get { return this; }
		}

		public void OnCollidedWithEnemy(Sprite enemy)
		{
			Explode();
		}

		public virtual void OnCollidedWithPlayer()
		{
			Explode();
		}

		public void Explode()
		{
			state = STATE_INACTIVE;
			expiry_x = loc[0];
			expiry_y = loc[1];
			ParticleEmitterState pes = Explosions.pgen_bullet_explosions;
			Explosions.particles_optimised.AddParticles(pes, loc[0], loc[1], 25);
			setFlag(Sprite.CHECK_COLLISIONS, false);
			decay(10);
		}

		public override bool doCollisionDetection()
		{
			if (state == STATE_ACTIVE)
			{
				Block.CheckCollisions(this);

				// Block.CheckCollisions can call a Pushback method that explodes the bullet, so
				// the state is checked again.
				if (state == STATE_ACTIVE)
				{
					return JBJGame.doProjectileCollisionDetection(this);
				}
			}

			return true;
		}

		#region IBlockResponder Members

		/// <summary>
		/// Each pushback moves the bullet to the block's edge before it explodes, so the expiry
		/// point lies on that edge.
		/// </summary>
		public bool PushbackLeft(Block block)
		{
			loc[0] = block.CLeft;
			Explode();
			return true;
		}
		
		public bool PushbackRight(Block block)
		{
			loc[0] = block.CRight;
			Explode();
			return true;
		}

		public bool PushbackUp(Block block)
		{
			loc[1] = block.CTop;
			Explode();
			return true;
		}

		public bool PushbackDown(Block block)
		{
			loc[1] = block.CBottom;
			Explode();
			return true;
		}
		#endregion

		public Affiliation Affiliation { get; set; }

		public bool PlayerCollisionsDisabled { get; set; }
	}
}
