using System;
using System.Collections.Generic;

using com.alremex.meat;

namespace com.alremex.jbj {
	public class Block : Scene, IComparable, ICarryable {
		public static Segment  blocks;
		public static List<Block> blocks_remove;
		public static List<Block> blocks_collided;

		protected List<Sprite> cargo;
		protected List<Sprite> cargo_remove;

		private void SetDefaults ()
		{
			TopSolid = true;
			LeftSolid = true;
			RightSolid = true;
			BottomSolid = true;
		}

		public virtual int CrumbleSpeed
		{ get; set; }


		public Block () : base()
		{
			SetDefaults();
		}

		public Block (int x, int y, int width, int height) : base (x, y, width, height)
		{
			SetDefaults();
		}

		public Block (Actor[] actors, int cols, int rows)
		{
			SetDefaults();
			float spacing_w = actors[0].Bounds.Width;
			float spacing_h = actors[0].Bounds.Height;
			for (float j = 0; j < (spacing_w * cols); j += spacing_w) {                  // Columns
				for (float k = 0; k < (spacing_h * rows); k += spacing_h) {              // Rows
					Sprite s = Sprite.FromPool(actors[Movie.randRange(actors.Length)]); // add a random sprite
					s.Left = j;
					s.Top = k;
					addSprite(s);
				}
			}
			calculateDefaultBounds();
		}

		public Block (Actor actor)
		{
			SetDefaults();
			Sprite s = Sprite.FromPool (actor);
			addSprite(s);
			calculateDefaultBounds();
		}

		private bool is_checked = false;
		private Directions c_direction;
		private float c_overlap;
		/// <summary>
		/// The order is reversed so List.Sort puts the largest overlap first; comparing with null
		/// gives 1 and any non-Block throws.
		/// </summary>
		public int CompareTo(object obj) {
			// this will sort by overlap (large to small)
			if (obj == null) return 1;

			Block block = obj as Block;
			if (block != null) {
				if (block.c_overlap < c_overlap) return -1;
				if (block.c_overlap > c_overlap) return 1;
				else return 0;
			}
			else
				throw new ArgumentException("Object is not a Block");
		}
		
		/// <summary>
		/// Created lazily along with the removal and collision lists, so RemoveBlock and
		/// CheckCollisions need AllBlocks to have been read first.
		/// </summary>
		public static Segment AllBlocks {
			get {
				if (blocks == null) {
					blocks = new Segment(0, 0, Segment.MaxWidth, Segment.MaxHeight);
					blocks_remove = new List<Block>();
					blocks_collided = new List<Block>();
				}
				return blocks;
			}
		}
		
		/* Clears all blocks */
		public static void ClearBlocks ()
		{
			if (blocks != null) blocks.clear();
		}
		
		/* Queues a block for removal so that the collection isn't
		 * modified while it is being iterated */
		public static void RemoveBlock (Block block)
		{
			// Removal is deferred until the next CheckCollisions so the segment is not changed
			// while it is being iterated.
			blocks_remove.Add(block);
		}
		public bool CarryCargo 
		{ get; set; }

		/* Utility method to find the blocks the sprite overlaps and push the sprite back out of them */
		private static void IterateBlocks (Sprite sprite, IEntity entity)
		{
			// get all blocks which the sprite is overlapping
			blocks_collided.Clear();
			foreach (Block b in AllBlocks) {
				// is_checked makes each block push back at most once per CheckCollisions, even
				// across repeated passes.
				if (b != sprite && !b.is_checked) {
					float overlap;
					Directions direction = b.CollidesWithAnySurface(sprite, out overlap);
					if (direction != Directions.None) {
						blocks_collided.Add(b);
						b.c_overlap = overlap;
						b.c_direction = direction;
						b.is_checked = true;
					}
				}
			}
			// sort all overlapping blocks by overlap (large to small)
			blocks_collided.Sort();
			// and do pushback
			foreach (Block b in blocks_collided) {
				float overlap;
				// The direction is measured again because an earlier, larger pushback may have
				// moved the sprite clear of this block.
				switch (b.CollidesWithAnySurface(sprite, out overlap)) {
					case Directions.Up:
						if (entity.PushbackUp(b)) {
							sprite.CBottom = b.CTop;
							b.CollidedWithTop(sprite);
						}
						break;
					case Directions.Down:
						if (entity.PushbackDown(b)) {
							sprite.CTop = b.CBottom;
							b.CollidedWithBottom(sprite);
						}
						break;
					case Directions.Left:
						if (entity.PushbackLeft(b)) {
							sprite.CRight = b.CLeft;
							b.CollidedWithLeft(sprite);
						}
						break;
					case Directions.Right:
						if (entity.PushbackRight(b)) {
							sprite.CLeft = b.CRight;
							b.CollidedWithRight(sprite);
						}
						break;
					default:
						// if more than one direction then something is wrong
						// we don't handle any collision cases with more than 1
						// direction involved at the corners (where 2 surfaces are closest to player)
						break;
				}
			}
		}

		public static void CheckCollisions (Sprite sprite)
		{
			CheckCollisions(sprite, 1);
		}
		public static void CheckCollisions (Sprite sprite, int n_iterations)
		{
			IEntity entity = sprite as IEntity;
			foreach(Block block in blocks_remove)
				AllBlocks.Remove(block);
			blocks_remove.Clear();
			Segment.Target = sprite;
			foreach (Block block in AllBlocks) {
				// Blocks without flag 64 are queued for removal and marked checked so they never
				// collide.
				if (!block.getFlag(64)) {
					blocks_remove.Add(block);
					block.is_checked = true;
				}
				else
					block.is_checked = false;
			}
			// Ideally, a character would get pushed 2 times - this is for diagonal pushbacks
			for (int i=0; i<n_iterations; i++) {
				IterateBlocks(sprite, entity);
				IterateBlocks(sprite, entity); // do this twice because of the way the blocks collection appears when iterated
			}
			Segment.Target = null;
		}
		public virtual void AddCargo (Sprite s)
		{
			if (!CarryCargo) return;

			if (cargo == null) {
				cargo = new List<Sprite>();
				cargo_remove = new List<Sprite>();
			}
			if (!cargo.Contains(s)) {
				ICarryable carryable = s as ICarryable;
				// A sprite already carried only switches carrier when this block's vertical
				// velocity is less than or equal to the current carrier's.
				if (carryable.Carrier == null) {
					cargo.Add(s);
					carryable.Carrier = this;
                }
                else {
                    float cve = carryable.Carrier.VMotion == null ? 0 : carryable.Carrier.VMotion.Velocity;
                    float vme = VMotion == null ? 0 : VMotion.Velocity;
                    if (vme <= cve) {
                        carryable.Carrier.RemoveCargo(s); // remove from its carrier
                        cargo.Add(s);
                        carryable.Carrier = this;
                    }
                }
			}
		}
		public virtual void RemoveCargo (Sprite s)
		{
			// Removal goes through a queue because UpdateCargo calls this while iterating the
			// cargo list; the carrier link is cleared at once.
			if (cargo != null) cargo_remove.Add(s);
			(s as ICarryable).Carrier = null;
		}
		public void UpdateCargo ()
		{
			if (cargo == null) return;
			foreach (Sprite s in cargo_remove)
				cargo.Remove(s);
			cargo_remove.Clear();
			foreach (Sprite s in cargo) {
				if (s.VMotion != null && s.VMotion.Velocity < 0)
					RemoveCargo(s); // remove cargo if it's moving in another direction
				else if (!s.getFlag(64))
					RemoveCargo(s);
				else if (s.CRight < CLeft || s.CLeft > CRight)
					RemoveCargo(s);
				else {
					// Riding cargo is snapped to the top surface and moved by the block's
					// horizontal travel this frame.
					s.CBottom = CTop;
					float diff = loc[0] - old_loc[0];
					s.loc[0] += diff;
				}
			}
		}

		// Which surfaces of this block are solid
		public bool TopSolid { get; set; }
		public bool BottomSolid { get; set; }
		public bool LeftSolid { get; set; }
		public bool RightSolid { get; set; }

		public override bool update ()
		{
			// A block whose base update fails is also taken out of the shared collision segment.
			if (!base.update()) {
				AllBlocks.Remove(this);
				return false;
			}
			return true;
		}
		public override bool doCollisionDetection ()
		{
			UpdateCargo();
			return true;
		}

		public virtual void Bash(Sprite basher)
		{
			// Default implementation - do nothing
		}

		/// <summary>
		/// Determines which solid surface of this <see cref="com.alremex.jbj.Block"/> the specified
		/// sprite collides with, choosing the surface with the largest overlap.
		/// </summary>
		/// <param name='sprite'>
		/// The sprite to test.
		/// </param>
		public Directions CollidesWithAnySurface (Sprite sprite, out float overlap)
		{
			float f = float.MinValue;
			float  ofsU = f, ofsD = f, ofsL = f, ofsR = f;
			overlap = float.MinValue;
			// Top and bottom are exclusive, as are left and right; a side not hit keeps
			// float.MinValue, so it can never win.
			if (TopSolid && CollidesWithTop(sprite))      ofsU = Math.Abs(sprite.CBottom - CTop);
			else if (BottomSolid && CollidesWithBottom(sprite)) ofsD = Math.Abs(sprite.CTop - CBottom);
			if (LeftSolid && CollidesWithLeft(sprite))    ofsL = Math.Abs(sprite.CRight - CLeft);
			else if (RightSolid && CollidesWithRight(sprite))  ofsR = Math.Abs(sprite.CLeft - CRight);
			// Ties go to Up, then Down, Left and Right; it returns None only when no surface is
			// hit.
			if (ofsU >= 0 && ofsU >= ofsD  && ofsU >= ofsL  && ofsU >= ofsR)  { overlap = ofsU; return Directions.Up; }
			if (ofsD >= 0 && ofsD >= ofsU  && ofsD >= ofsL  && ofsD >= ofsR)  { overlap = ofsD; return Directions.Down; }
			if (ofsL >= 0 && ofsL >= ofsR  && ofsL >= ofsD  && ofsL >= ofsU)  { overlap = ofsL; return Directions.Left; }
			if (ofsR >= 0 && ofsR >= ofsL  && ofsR >= ofsD  && ofsR >= ofsU)  { overlap = ofsR; return Directions.Right; }
			return Directions.None;
		}
		/// <summary>
		/// A hit needs the sprite to overlap the edge now and to have been on the outer side of it
		/// last frame, so a sprite already inside does not snap out.
		/// </summary>
		public virtual bool CollidesWithTop   (Sprite sprite) { if (sprite.CRight > CLeft && sprite.CLeft < CRight) { if (sprite.CBottom >= CTop && sprite.LastCBottom <= LastCTop) return true; }       return false; }
		public virtual bool CollidesWithBottom(Sprite sprite) { if (sprite.CRight > CLeft && sprite.CLeft < CRight) { if (sprite.CTop <= CBottom && sprite.LastCTop >= LastCBottom) return true;  }       return false; }
		public virtual bool CollidesWithRight (Sprite sprite) { if (sprite.CBottom > CTop && sprite.CTop < CBottom) { if (sprite.CLeft <= CRight && sprite.LastCLeft >= LastCRight) return true;    }       return false; }
		public virtual bool CollidesWithLeft  (Sprite sprite) { if (sprite.CBottom > CTop && sprite.CTop < CBottom) { if (sprite.CRight >= CLeft && sprite.LastCRight <= LastCLeft) return true;    }       return false; }

		public virtual void CollidedWithLeft  (Sprite sprite) {}
		public virtual void CollidedWithRight (Sprite sprite) {}
		public virtual void CollidedWithTop   (Sprite sprite) {}
		public virtual void CollidedWithBottom(Sprite sprite) {}
		
        // carrier - used for pickups on vehicles, serves as a 2-way pointer so that when the vehicle moves,
        // it can move the pickup by the same amount
        public Block Carrier
        { get; set; }
        
	}
}
