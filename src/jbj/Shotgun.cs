using System;
using System.Collections.Generic;
using System.IO;
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.meat.particles;
using com.galvetia.genericarcade;



namespace com.alremex.jbj
{
	/// <summary>
	/// A shotgun that hits every eligible enemy inside a cone-shaped collision polygon. Damage
	/// falls off with horizontal and vertical distance from the barrel.
	/// </summary>
	public class Shotgun : Weapon, SpriteObserver
	{
		private static MEATVector vector_scratch = new MEATVector ();
		private static Actor attachment;

		/// <summary>
		/// A tiny increment used only to separate equal distance keys in the sorted candidate list.
		/// </summary>
		private const float HACKY_OFFSET = 1e-05f;

		private Sprite			csprite;
		private SortedList<float,Sprite>	collision_candidates;
		private MEATRectangle	rect_blocked;

		private float MaxSpread { get; set; }

		public	static Shotgun FromStream (BinaryReader data_in)
		{
			Shotgun s = new Shotgun ();
			s.Read (data_in);

			return s;
		}

		/// <summary>
		/// The attachment actor is built once and shared statically; each shotgun gets its own
		/// duplicate.
		/// </summary>
		public Shotgun () : base (2)
		{
			Name = "shotgun";
			IconHOffset = JBJGame.SRC_GRAPHICS_SCALE / 2f;

			if (attachment == null)
			{
				attachment = new Actor (Movie.CreateImage ("18px/player.png", false), 192, 0, 8, 8, 1);
				attachment.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			}

			Attachment = attachment.duplicate ();

			ClipSize = 2;
			ReloadRate	= TimeSpan.FromSeconds (0.5);
			RepeatRate	= TimeSpan.FromSeconds (0.5);
			RecoilH		= JBJGame.SRC_GRAPHICS_SCALE * 6;
			HVelocity	= ArcadeGame.GRID_SIZE / 3f;

			// This must run after the base constructor so that the polygon uses the current Range.
			CreateCollisionPoly ();
			
			IntroLevel = 1;
			LevelUpRate = 2;
		}

		private void CreateCollisionPoly ()
		{
			//	Create csprite's collision polygon from Range and a 30 degree spread.
			vector_scratch [0] = Range;
			vector_scratch [1] = 0;

			MEATPolygon p = new MEATPolygon ();
			p.AddPoint (0, JBJGame.SRC_GRAPHICS_SCALE * 6);
			p.AddPoint (0, 0 - JBJGame.SRC_GRAPHICS_SCALE * 6);

			vector_scratch.Rotate (-(30));
			p.AddPoint (vector_scratch [0], vector_scratch [1]);

			p.AddPoint (Range, 0);

			vector_scratch.Rotate (30 * 2);
			p.AddPoint (vector_scratch [0], vector_scratch [1]);

			MaxSpread = vector_scratch [1];

			// The polygon is rebuilt on every level change, so the previous collision sprite is
			// killed to avoid leaving it behind.
			if (csprite != null)
				csprite.kill ();

			csprite = new Sprite (Actor.blank_actor);
			csprite.observer = this;

			CollisionBoundary cb = CollisionBoundary.FromConvexPolygon (p);
			csprite.CollisionBoundary = cb;

			//	Mark collision boundary as immutable and have it reinit its BB
			csprite.setFlag (128, true);
			csprite.setFlag (16, true);
		}

		private void AddMuzzleFlash (float x, float y)
		{
			//	Add a muzzle flash at the source of the blast.
			Sprite f = Sprite.FromPool (Actor.FromPool (JBJGame.Game.actor_shotgun_muzzleflash));

			//	Position as needed.
			f.loc [1] = y + JBJGame.SRC_GRAPHICS_SCALE / 2;

			switch (Board.Direction)
			{
			case Directions.Left:
				f.loc [0] = x - JBJGame.SRC_GRAPHICS_SCALE * 2;
				break;
			case Directions.Right:
				f.loc [0] = x + JBJGame.SRC_GRAPHICS_SCALE * 2;
				break;
			default:
				break;
			}

			Board.addSprite (f);
		}
		protected override void Fire ()
		{
			MEAT.Platform.MediaInterface.Play (JBJGame.SFX_SHOTGUN, 1, JBJGame.SFX_VOLUME_GENERIC);

			base.Fire ();

			Board.RecoilAttachment ();
			AddParticles ();

			//	Assess hits based on the weapon's range and spread.

			PositionCSprite (0);
			// Several checks per shot handle a world that wraps: the cone may also be tested
			// shifted one world width right or left. A target near the seam can be checked more
			// than once.
			CheckCollisions ();

			//	See if the segment of the beam belonging
			//	to the other side of the current Board
			//	needs to be checked.
			if (csprite.loc [0] < Range)
			{
				PositionCSprite (1);
				CheckCollisions ();
			}
			if (csprite.loc [0] > JBJGame.World.Width - Range)
			{
				PositionCSprite (-1);
				CheckCollisions ();
			}
		}

		private void PositionCSprite (int offset)
		{
			// offset is -1, 0 or 1 and becomes a shift of whole world widths.
			offset *= JBJGame.World.Width;

			csprite.loc [0] = Board.loc [0] + Board.Attachment.loc [0] + offset;
			csprite.loc [1] = Board.loc [1] + Board.Attachment.loc [1];

			//	Flip it if firing leftward. Should be the only situation
			//	where flipping strictly matters in this scenario.
			if (Board.Direction == Directions.Left)
				csprite.FlipHorizontal = true;
			else
				csprite.FlipHorizontal = false;
		}

		private void CheckCollisions ()
		{
			float barrel_x = 0;
			float barrel_y = 0;

			switch (Board.Direction)
			{
			case Directions.Left:
				barrel_x = csprite.loc [0];
				break;
			case Directions.Right:
				barrel_x = csprite.loc [0];
				break;
			}

			barrel_y = Board.loc [1] + Board.Attachment.loc [1];

			if (Board.Affiliation == Affiliation.Good)
				CheckCollisionsWithEnemies (barrel_x, barrel_y);
			else
				CheckCollisionsWith (JBJGame.Game.player, barrel_x, barrel_y);
		}

		private void CheckCollisionsWithEnemies (float barrel_x, float barrel_y)
		{
			//	NOTE: unlike the bullet weapon, the Shotgun blasts all characters
			//	within its firing range; damage is determined by distance, rather
			//	than whether the character intersects a single given projectile
			//	as the bullet does.
			if (collision_candidates == null)
			{
				//	Instantiate these 'lazily' to avoid potential
				//	costs at instantiation time.
				collision_candidates = new SortedList<float, Sprite> ();
				rect_blocked = new MEATRectangle ();
			}

			collision_candidates.Clear ();

			rect_blocked.Y = barrel_y;			//	Center-to-center rectangle
			switch (Board.Direction)
			{
			case Directions.Left:
				rect_blocked.X = csprite.CLeft;
				break;

			case Directions.Right:
				rect_blocked.X = csprite.CRight;
				break;
			}

			rect_blocked.Width = 0;
			rect_blocked.Height = 0;

			//	Locate applicable enemies; order them by distance from
			//	current player, closest-hit first.
			Sprite s = JBJGame.World.Enemies.Root;
			// delta grows each time it is used, so repeated ties keep moving to distinct keys.
			// SortedList.Add throws on a duplicate key, so this loop is required.
			float delta = HACKY_OFFSET;

			while (s != null)
			{
				// Only sprites with flag 512 set are considered; the same flag is checked on the
				// rider in IsLikelyToHitTarget.
				if (s.getFlag (512))
				{
					if ((s as Character != null) || (s as Bomb != null))
					{
						// A cheap horizontal range filter and the cone test before sorting, so only
						// sprites inside the blast cone can be hit or shield others.
						if (Math.Abs (s.loc [0] - barrel_x) > Range || csprite.CollidesWith (s) == null)
						{
							s = s.next;
							continue;
						}
						else
						{
							float d = 0;

							switch (Board.Direction)
							{
							case Directions.Left:
								d = Math.Abs (s.CRight - barrel_x);
								break;

							case Directions.Right:
								d = Math.Abs (s.CLeft - barrel_x);
								break;
							}

							//	In case the character is aligned with the barrel
							//	with the precise distance of another, offset
							//	the distance by a tiny amount so that the Sprites
							//	are ordered from closest to farthest regardless.
							while (collision_candidates.ContainsKey (d))
							{
								d += delta;
								delta += HACKY_OFFSET;
							}

							collision_candidates.Add (d, s);
						}
					}
				}

				s = s.next;
			}

			//	Using the sorted list of sprites, walk the list in order of
			//	character distance from current player, closest-first.
			//	Characters are always checked, but "hit" characters
			//	must have a direct sightline from the current beam origin.
			//
			//	Obstructing characters are positioned "in line" with
			//	the shotgun barrel and behind the origin along the y-axis.
			//	The stack of obstructing characters is added to on demand,
			//	i.e. when a character's bounds fail to intersect
			//	the stack, meaning there is a possibility that the
			//	examined character is obstructed from the player.
			int c = collision_candidates.Count;
			for (int i = 0; i < c; i++)
			{
				bool fail = false;
				Sprite tsprite = collision_candidates [collision_candidates.Keys [i]];

				// The sightline rectangle starts at zero size, with its y taken from the nearest
				// candidate. Each character that lands outside it grows it through UniteWith.
				if (i == 0)
					rect_blocked.Y = tsprite.loc [1];

				switch (Board.Direction)
				{
				case Directions.Left:

					if (tsprite.CRight > rect_blocked.Right || tsprite.loc [1] < rect_blocked.Y || tsprite.loc [1] > rect_blocked.Bottom)
						fail = true;

					break;
				case Directions.Right:

					if (tsprite.CRight < rect_blocked.X || tsprite.loc [1] < rect_blocked.Y || tsprite.loc [1] > rect_blocked.Bottom)
						fail = true;

					break;
				}

				// Only candidates outside the current rectangle get hit: characters take cone
				// damage and bombs are detonated directly. Candidates inside it count as shielded
				// by closer ones.
				if (fail)
				{
					Character crtr = tsprite as Character;
					if (crtr != null)
					{
						rect_blocked.UniteWith (tsprite.CollisionBoundary.BoundingBox);
						CheckCollisionsWith (crtr, barrel_x, barrel_y);
					}
					else if (tsprite as Bomb != null)
						(tsprite as Bomb).CollidedWithProjectile (null);
				}
			}
		}

		private void CheckCollisionsWith (Character character, float barrel_x, float barrel_y)
		{
			//	Early-out on direct collision.
			if (character.CollidesWith (csprite) == null)
				return;

			//	Contact confirmed; but maybe it's on the other side of the platform,
			//	or otherwise out of the player's visible area (due to scrolling).
			float scalar;

			Sprite tsprite = JBJGame.World.Terrain.Root as Sprite;
			bool fail = false;	//	It'll make sense, I promise.
			// The whole terrain list is walked. A block counts as an obstacle only if it lies
			// horizontally between the board and the character, on the side the character is on.
			// Such a block fails the shot unless both the barrel and the character's top are above
			// it. One obstacle is enough.
			while (tsprite != null)
			{
				//	Blocked or not due to a block?
				if (character.Right < Board.CLeft && tsprite.Right > character.Right &&
					tsprite.Right <= Board.CLeft)
				{
					//	Can we see past/over it?
					if (barrel_y < tsprite.Top && character.Top < tsprite.Top)
					{
						//	Current character is okay...somehow
					}
					else
					{
						//	Nope, not visible by the player.
						fail = true;
					}
				}
				else if (character.Left > Board.CRight && tsprite.Left < character.Left &&
					tsprite.Left >= Board.CRight)
				{
					if (barrel_y < tsprite.Top && character.Top < tsprite.Top)
					{
						
					}
					else
					{
						fail = true;
					}
				}

				tsprite = tsprite.next;
			}

			if (fail)
				return;

			//	Assess horizontal distance.
			float d = Math.Abs (character.loc [0] - barrel_x) / Range;

			if (d > 1.0f)
				d = 1.0f;

			//	Damage scalar is a percentage where closer to the
			//	mouth of the barrel is scalable to 100% of the
			//	original Damage specification.
			scalar = (1.0f - d * 0.5f);

			//	Assess vertical distance &
			//	adjust scalar accordingly.
			d = Math.Abs (barrel_y - character.loc [1]) / MaxSpread;

			if (d > 1.0f)
				d = 1.0f;
			scalar *= (1.0f - d * 0.5f);

			//	Crush him.
			character.TakeDamage (scalar * Damage);
		}

		private void AddParticles ()
		{
			//	Add muzzle flash sprite
			AddMuzzleFlash (Board.Attachment.loc [0], Board.Attachment.loc [1]);

			//	Add "blast cone" particles
			ParticleEmitter p = Explosions.particles.RetrieveEmitter ();
			p.OriginY = Board.Attachment.loc [1] + JBJGame.SRC_GRAPHICS_SCALE / 2;
			p.LocationX = Board.loc [0] + Board.HVelocity;
			p.LocationY = Board.loc [1] + Board.VMotion.Velocity;
			// Particles are drawn in screen space, so the world x is converted after the velocity
			// lead is applied.
			p.LocationX = JBJGame.World.ToOnscreenLocation (p.LocationX);

			int scalar_base = JBJGame.SRC_GRAPHICS_SCALE;

			// Each tween amount is 1 − scale, so every blast layer tweens back to scale 1. The
			// three divisors give a large, medium and small layer relative to Range.
			Explosions.emitter_shotgun_blast_1.ScaleX = Range / (scalar_base * 3);
			Explosions.emitter_shotgun_blast_1.ScaleXTweenAmount = 0 - (Explosions.emitter_shotgun_blast_1.ScaleX - 1);
			Explosions.emitter_shotgun_blast_1.ScaleY = Range / (scalar_base * 3);
			Explosions.emitter_shotgun_blast_1.ScaleYTweenAmount = 0 - (Explosions.emitter_shotgun_blast_1.ScaleY - 1);

			Explosions.emitter_shotgun_blast_2.ScaleX = Range / (scalar_base * 6);
			Explosions.emitter_shotgun_blast_2.ScaleXTweenAmount = 0 - (Explosions.emitter_shotgun_blast_2.ScaleX - 1);
			Explosions.emitter_shotgun_blast_2.ScaleY = Range / (scalar_base * 6);
			Explosions.emitter_shotgun_blast_2.ScaleYTweenAmount = 0 - (Explosions.emitter_shotgun_blast_2.ScaleY - 1);

			Explosions.emitter_shotgun_blast_3.ScaleX = Range / (scalar_base * 14);
			Explosions.emitter_shotgun_blast_3.ScaleXTweenAmount = 0 - (Explosions.emitter_shotgun_blast_3.ScaleX - 1);
			Explosions.emitter_shotgun_blast_3.ScaleY = Range / (scalar_base * 14);
			Explosions.emitter_shotgun_blast_3.ScaleYTweenAmount = 0 - (Explosions.emitter_shotgun_blast_3.ScaleY - 1);

			switch (Board.Direction)
			{
			case Directions.Left:
				p.OriginX = Board.Attachment.loc [0] - Range / 2;
				break;

			case Directions.Right:
				p.OriginX = Board.Attachment.loc [0] + Range / 2;
				break;
			default:
				break;
			}

			p.AddParticles (Explosions.emitter_shotgun_blast_1, 1);
			p.AddParticles (Explosions.emitter_shotgun_blast_2, 1);
			p.AddParticles (Explosions.emitter_shotgun_blast_3, 1);
			p.AddParticles (Explosions.emitter_shotgun_smoke, 30);

			switch (Board.Direction)
			{
			case Directions.Left:
				// The emitters are shared, so their angles, spread and tint are reset before each
				// batch. Three batches of 20 widen the arc from ±10 to ±20 to ±30 degrees around
				// the firing direction.
				Explosions.emitter_shotgun_pellets.StartAngle = 180 + 80;
				Explosions.emitter_shotgun_pellets.StopAngle = 180 + 100;
				Explosions.emitter_shotgun_pellets.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 4;
				Explosions.emitter_shotgun_pellets.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 6;
				Explosions.emitter_shotgun_pellets.Tint = JBJGame.color_light;
				p.AddParticles (Explosions.emitter_shotgun_pellets, 20);
				Explosions.emitter_shotgun_pellets.StartAngle = 180 + 70;
				Explosions.emitter_shotgun_pellets.StopAngle = 180 + 110;
				Explosions.emitter_shotgun_pellets.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 5;
				Explosions.emitter_shotgun_pellets.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 8;
				Explosions.emitter_shotgun_pellets.Tint = JBJGame.color_mid_light;
				p.AddParticles (Explosions.emitter_shotgun_pellets, 20);
				Explosions.emitter_shotgun_pellets.StartAngle = 180 + 60;
				Explosions.emitter_shotgun_pellets.StopAngle = 180 + 120;
				Explosions.emitter_shotgun_pellets.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 6;
				Explosions.emitter_shotgun_pellets.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 10;
				Explosions.emitter_shotgun_pellets.Tint = JBJGame.color_mid;
				p.AddParticles (Explosions.emitter_shotgun_pellets, 20);
				break;

			case Directions.Right:
				Explosions.emitter_shotgun_pellets.StartAngle = 0 + 80;
				Explosions.emitter_shotgun_pellets.StopAngle = 0 + 100;
				Explosions.emitter_shotgun_pellets.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 4;
				Explosions.emitter_shotgun_pellets.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 6;
				Explosions.emitter_shotgun_pellets.Tint = JBJGame.color_light;
				p.AddParticles (Explosions.emitter_shotgun_pellets, 20);
				Explosions.emitter_shotgun_pellets.StartAngle = 0 + 70;
				Explosions.emitter_shotgun_pellets.StopAngle = 0 + 110;
				Explosions.emitter_shotgun_pellets.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 5;
				Explosions.emitter_shotgun_pellets.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 8;
				Explosions.emitter_shotgun_pellets.Tint = JBJGame.color_mid_light;
				p.AddParticles (Explosions.emitter_shotgun_pellets, 20);
				Explosions.emitter_shotgun_pellets.StartAngle = 0 + 60;
				Explosions.emitter_shotgun_pellets.StopAngle = 0 + 120;
				Explosions.emitter_shotgun_pellets.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 6;
				Explosions.emitter_shotgun_pellets.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 10;
				Explosions.emitter_shotgun_pellets.Tint = JBJGame.color_mid;
				p.AddParticles (Explosions.emitter_shotgun_pellets, 20);
				break;
			default:
				break;
			}
		}

		public override bool IsLikelyToHitTarget (Rider target)
		{
			// This check moves the shared collision sprite, so it must not run while a shot is
			// being resolved.
			if (!Board.Rider.getFlag (512))
				return false;
			
			//	Get onscreen bounding rectangle of firing range.
			PositionCSprite (0);
			if (csprite.CollisionBoundary.BoundingBox.Intersects (target.CollisionBoundary.BoundingBox))
			{
				if (csprite.CollidesWith (target) != null)
					return true;
			}

			//	Confirm a strike from the local view.
			if (csprite.loc [0] <= csprite.Bounds.Width)
			{
				PositionCSprite (1);
				if (csprite.CollisionBoundary.BoundingBox.Intersects (target.CollisionBoundary.BoundingBox))
				{
					if (csprite.CollidesWith (target) != null)
						return true;
				}
			}

			//	...or the right.
			if (csprite.loc [0] >= JBJGame.World.Width - csprite.Bounds.Width)
			{
				PositionCSprite (-1);
				if (csprite.CollisionBoundary.BoundingBox.Intersects (target.CollisionBoundary.BoundingBox))
				{
					if (csprite.CollidesWith (target) != null)
						return true;
				}
			}

			return false;
		}

		//	Sprite observing methods

		public void spriteDied (Sprite sprite)
		{
		}

		public void spriteChangedActor (Sprite sprite, Actor actor)
		{
		}

		public bool update (Sprite sprite)
		{
			if (Board != null)
			{
				sprite.loc [0] = Board.loc [0] + Board.Attachment.loc [0];
				sprite.loc [1] = Board.loc [1] + Board.Attachment.loc [1];

				//	Flip it if firing leftward.
				if (Board.Direction == Directions.Left)
					sprite.FlipHorizontal = true;
				else
					sprite.FlipHorizontal = false;
			}

			return true;
		}

		public bool doCollisionDetection (Sprite sprite)
		{
			return true;
		}

		public bool motionEvent (Sprite sprite, Motion motion, Actions action)
		{
			return true;
		}

		public void timerEvent (Sprite sprite, int id)
		{
		}

		public bool pointerEvent (Sprite sprite, PointerEvent pe, int event_type, int x, int y)
		{
			return false;
		}

		protected override void InitUpgrades ()
		{
			SetUpgradeCosts (250, 5000);
			Type = WeaponTypes.Shotgun;
			AddStat ("range", 40, 80);
			AddStat ("damage", 25, 100);
			AddStat ("capacity", 6, 18);
			AddStat ("difficulty", 3, 12, false);
		}

		protected override void AdjustStatsForLevel ()
		{
			// The base call updates the stats first, so the cone is rebuilt from the new Range.
			base.AdjustStatsForLevel ();

			//	Adjust collision zone.
			CreateCollisionPoly ();
		}

		public override Drawable UpgradeIcon {
			get {
				return Upgrades.actor_large_weapon_icons.getFrame (1);
			}
		}

	}
}
