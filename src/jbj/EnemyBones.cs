/*
 * Handles bone pickups that settle on the ground and are knocked loose by anything fast enough
 * passing nearby. A bone at rest stops updating and is pushed onto the head of a doubly linked
 * list in the first BoneZone that fully contains it; when disturbed it is unlinked and updating
 * resumes. InitZones must run first, splitting the world width into ten strips that overlap their
 * neighbours. DisturbBones finds the zones touching a span and kicks each listed bone outward from
 * the span's centre and upward by a share of the incoming speed.
 */
using System;
using System.Linq;
using com.alremex.meat;
using com.alremex.meat.motion;

namespace com.alremex.jbj {
	public class EnemyBones : Pickup {
		
		/// <summary>
		/// Static and shared by all bones; null until InitZones runs.
		/// </summary>
		private static BoneZone[] zones;
		
		public EnemyBones(Actor actor) : base(actor) {
			ID = 28;
			
			moveby_vm.Friction = 0.4f;
			moveby_hm.Resistance = 0.98f;
		}
		
		public override void AddedToScene(Scene scene) {
		}
		
		public override void spriteDied(Sprite sprite) {
		}
		
		public override void OnAtRest() {
			AddToZone();
			setFlag(UPDATE, false);
		}

		public override void OnDisturbed() {
			RemoveFromZone();
			setFlag(UPDATE, true);
		}
		
		public EnemyBones NextInZone {
			get;
			set;
		}
		
		public EnemyBones PreviousInZone {
			get;
			set;
		}
		
		public BoneZone Zone {
			get;
			set;
		}
		
		public void AddToZone() {
			// The first containing zone wins, so a bone in an overlap joins the lower-indexed
			// zone; a bone no zone contains raises an exception.
			for (int i = 0; i < zones.Length; i++) {
				if (zones[i].Contains(Left, Right)) {
					AddToZone(zones[i]);
					return;
				}
			}
			
			throw new System.Exception("Can't Find A Zone For This Bone!!");
		}
		
		public void AddToZone(BoneZone zone) {
			if (Zone != null) {
				throw new System.Exception("Already In A Zone!!");
			}
			// Pushing at the head keeps insertion constant-time; a bone already in a zone raises
			// an exception.
			EnemyBones old_root = zone.Root;
			zone.Root = this;
			if (old_root != null) {
				NextInZone = old_root;
				old_root.PreviousInZone = this;
			}
			Zone = zone;
		}
		
		public void RemoveFromZone() {
			if (Zone == null) {
				throw new System.Exception("Not In A Zone!!");
			}
			
			// Neighbours are relinked and the root moved on before the links are cleared, so the
			// bone can later rejoin any zone.
			if (PreviousInZone != null) {
				PreviousInZone.NextInZone = NextInZone;
			}
			if (NextInZone != null) {
				NextInZone.PreviousInZone = PreviousInZone;
			}
			
			if (Zone.Root == this) {
				Zone.Root = NextInZone;
			}
			
			NextInZone = null;
			PreviousInZone = null;
			Zone = null;
			setFlag(128, true);
		}
		
		public static void InitZones() {
			int n_zones = 10;
			float overlap = com.galvetia.genericarcade.ArcadeGame.GRID_SIZE;
			// With width 1000, ten zones and a grid cell of 20, each strip is 100 wide: zone 0
			// spans -20 to 120 and zone 1 spans 80 to 220, so neighbours share 40.
			float width = JBJGame.World.Width / n_zones;
			float c = -overlap;
			zones = new BoneZone[n_zones];
			for (int i = 0; i < n_zones; i++) {
				zones[i] = new BoneZone(c, c + width + overlap * 2);
				c = c + width;
			}
		}
		
		public static void DisturbBones(Sprite sprite) {
			// The span is widened by 16 scale units on each side; velocity is not made absolute
			// here, so only a positive vertical velocity of at least one scale unit goes on.
			float cleft = sprite.CLeft - JBJGame.SRC_GRAPHICS_SCALE * 16;
			float cright = sprite.CRight + JBJGame.SRC_GRAPHICS_SCALE * 16;
			float velocity = sprite.VMotion.Velocity;
			
			if (velocity < JBJGame.SRC_GRAPHICS_SCALE) {
				return;
			}
			
			for (int i = 0; i < zones.Length; i++) {
				BoneZone zone = zones[i];
				if (zone.Intersects(cleft, cright)) {
					zone.DisturbBones(cleft, cright, velocity);
				}
			}
		}
		
		public static void DisturbBones(float cleft, float cright, float velocity) {
			// Taking the absolute value lets movement in either direction disturb bones.
			velocity = System.Math.Abs(velocity);
			
			if (velocity < JBJGame.SRC_GRAPHICS_SCALE) {
				return;
			}
			
			for (int i = 0; i < zones.Length; i++) {
				BoneZone zone = zones[i];
				if (zone.Intersects(cleft, cright)) {
					zone.DisturbBones(cleft, cright, velocity);
				}
			}
		}
	}
	
	public class BoneZone {
		
		private float left;
		private float right;
		
		public BoneZone(float left, float right) {
			this.left = left;
			this.right = right;
		}
		
		public bool Intersects(Sprite sprite) {
			return Intersects(sprite.CLeft, sprite.CRight);
		}
		
		public bool Intersects(float l, float r) {
			// Touching edges count as intersecting.
			return l <= this.right && r >= this.left;
		}
		
		public bool Contains(float l, float r) {
			return r <= this.right && l >= this.left;
		}
		
		public void DisturbBones(float cleft, float cright, float velocity) {
			EnemyBones current = Root;
			float sprite_pos = cleft + (cright - cleft) / 2;
			while (current != null) {
				float t = current.Bounds.Width + (cright - cleft);
				if ((current.Left <= cright && current.Right >= cleft) || (current.Right >= cright && current.Left <= cleft)) {
					// For a bone 10 wide, a span 30 wide and a distance of 20, ofs = 20 / 40 / 2 =
					// 0.25, giving a horizontal kick of SRC_GRAPHICS_SCALE * (0.35 plus
					// randRangeFloat(0.4)).
					float ofs = System.Math.Abs(current.loc[0] - sprite_pos) / t;
					ofs = ofs / 2;
					float hvel;
					if (current.loc[0] < sprite_pos) {
						hvel = -JBJGame.SRC_GRAPHICS_SCALE * ((0.35f - ofs) + 0.25f + com.alremex.meat.Movie.randRangeFloat(0.4f));
					} else {
						hvel = JBJGame.SRC_GRAPHICS_SCALE * ((0.35f - ofs) + 0.25f + com.alremex.meat.Movie.randRangeFloat(0.4f));
					}
					float vvel = velocity;
					// The upward kick is -velocity * (1 - ofs + randRangeFloat(0.25)), clamped
					// between -SRC_GRAPHICS_SCALE and 0.
					vvel = -vvel * ((0.75f - ofs) + 0.25f + com.alremex.meat.Movie.randRangeFloat(0.25f));
					if (vvel < -JBJGame.SRC_GRAPHICS_SCALE) {
						vvel = -JBJGame.SRC_GRAPHICS_SCALE;
					}
					if (vvel > 0) {
						vvel = 0;
					}
					// Kicks smaller than 1 are skipped, and the bone stays at rest and in its
					// zone.
					if (System.Math.Abs(vvel) >= 1) {
						current.HMotion.Velocity = hvel;
						current.VMotion.Velocity = vvel;
						current.ResetGravity();
						current.setFlag(1024, true);
						current.forceUpdate((byte) System.DateTime.Now.Millisecond);
					}
				}
				current = current.NextInZone;
			}
		}
		
		public EnemyBones Root {
			get;
			set;
		}
	}
}
