/*
 * Segment splits a rectangular area into a binary tree of halves, and blocks are stored only in
 * the leaf segments. Add, Remove and clear start at any segment and work their way down through
 * child sprites to the leaves. Enumerating a segment yields the blocks of every leaf whose bounds
 * intersect the static Target's collision bounding box. The segment is its own enumerator, so its
 * cursor and collected lists are shared state. GetEnumerator must run before MoveNext, and Target
 * must be set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.alremex.meat;



namespace com.alremex.jbj
{

	public class Segment : Scene, IEnumerable<Block>, IEnumerator<Block>
	{
		//	Blocks to be bundled inside this segment.
		List<Block>	blocks;

		public static bool debug = false;

		public Segment (int x, int y, int width, int height) : base (x, y, width, height)
		{
			// A segment splits while its width is at least twice this threshold. With a tile size
			// of 16 the threshold is 96, so a width of 400 splits into two 200s. Each 200 splits
			// into two 100s, which become leaves.
			float Width_threshold = JBJGame.Game.ACTUAL_BG_TILE_SIZE * 6;

			if (width >= Width_threshold * 2)
			{
				Segment s = new Segment (x, y, width / 2, height);
				addSprite (s);

				s = new Segment (x + width / 2, y, width / 2, height);
				addSprite (s);
			}
			else
			{
				blocks = new List<Block> ();
			}
		}

		public void Add (Block block)
		{
			// Blocks that miss this segment are dropped, so a block spanning two leaves is stored
			// in both.
			if (!block.Bounds.Intersects (Bounds))
				return;

			if (blocks != null)
			{
				blocks.Add (block);
				MEAT.Platform.Debug (blocks.Count + " blocks in this segment.");
			}
			else
			{
				// Child segments are reached through the Root/next sprite list, and each child
				// repeats the intersection test.
				Segment s = Root as Segment;

				while (s != null)
				{
					s.Add (block);
					s = s.next as Segment;
				}
			}
		}
		/// <summary>
		/// This empties only the leaf lists; the tree of child segments stays in place.
		/// </summary>
		public override void clear ()
		{
			if (blocks != null)
				blocks.Clear ();
			else
			{
				Segment s = Root as Segment;

				while (s != null)
				{
					s.clear ();
					s = s.next as Segment;
				}
			}
		}
		public void Remove (Block block)
		{
			if (!block.Bounds.Intersects (Bounds))
				return;

			if (blocks != null)
				blocks.Remove (block);
			else
			{
				Segment s = Root as Segment;

				while (s != null)
				{
					s.Remove (block);
					s = s.next as Segment;
				}
			}
		}
		public override string ToString ()
		{
			return string.Format ("[Segment: X={0}, Y={1}, Width={2}, Height={3}]", Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
		}

		//	IEnumerator<Block> methods.
		//	Using them as an IEnumerable<Block>, collect all
		//	blocks that intersect Segment.Target.
		List<List<Block>>	blocklists;
		int list_index;
		int block_index;

		public static int MaxWidth {
			get;
			set;
		}
		public static int MaxHeight {
			get;
			set;
		}
		public static Sprite Target {
			get;
			set;
		}

		float last_target_x = 0;
		float last_target_y = 0;
		float last_target_width = 0;
		float last_target_height = 0;

		public IEnumerator<Block> GetEnumerator ()
		{
			if (blocklists == null)
			{
				//	On the first invocation of GetEnumerator,
				//	create this list...
				blocklists = new List<List<Block>> ();
			}

			//	...which each IteratedSegment will populate.
			if (!TargetAlreadyChecked ())
			{
				// The lists are recollected only when the target's box has moved or resized. The
				// stored entries are the leaves' own lists, so later Add and Remove calls show up
				// in a cached result.
				blocklists.Clear ();

				CollectBlocks (blocklists);

				RememberLastTarget ();
			}

			// A block index of -1 makes the first MoveNext land on index 0.
			list_index = 0;
			block_index = -1;

			return this;
		}


		private bool TargetAlreadyChecked ()
		{
			if (last_target_x != Target.CollisionBoundary.BoundingBox.X ||
				last_target_y != Target.CollisionBoundary.BoundingBox.Y ||
				last_target_width != Target.CollisionBoundary.BoundingBox.Width ||
				last_target_height != Target.CollisionBoundary.BoundingBox.Height)
			{
				return false;
			}

			return true;
		}

		private void RememberLastTarget ()
		{
			last_target_x = Target.CollisionBoundary.BoundingBox.X;
			last_target_y = Target.CollisionBoundary.BoundingBox.Y;
			last_target_width = Target.CollisionBoundary.BoundingBox.Width;
			last_target_height = Target.CollisionBoundary.BoundingBox.Height;
		}

		//	Nongeneric IEnumerator support.
		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		//	IEnumerator<Block> members.
		public bool MoveNext ()
		{
			if (list_index >= blocklists.Count)
				return false;

			block_index++;

			// This loop skips empty leaf lists. With list counts [0, 2], the first call moves to
			// list 1 at index 0 and returns true.
			while (block_index >= blocklists [list_index].Count)
			{
				list_index++;
				block_index = 0;

				if (list_index >= blocklists.Count)
					return false;
			}

			return true;
		}
		public void Reset ()
		{
			list_index = 0;
			block_index = -1;

			if (!TargetAlreadyChecked ())
			{
				blocklists.Clear ();

				CollectBlocks (blocklists);

				RememberLastTarget ();
			}
		}
		public Block Current
		{
			// Current is valid only after MoveNext has returned true.
			get { return blocklists [list_index] [block_index]; }
		}
		object IEnumerator.Current {
			get { return Current; }
		}

		public void CollectBlocks (List<List<Block>> blocklists)
		{
			if (debug)
			{
				MEAT.Platform.Debug (string.Empty);
				MEAT.Platform.Debug ("Checking " + this);
				MEAT.Platform.Debug (string.Format ("Against X={0}, Y={1}, Width={2}, Height={3}", Target.CollisionBoundary.BoundingBox.X, Target.CollisionBoundary.BoundingBox.Y, Target.CollisionBoundary.BoundingBox.Width, Target.CollisionBoundary.BoundingBox.Height));
			}

			// Subtrees that miss the target are pruned here, so their leaves are never visited.
			if (!Target.CollisionBoundary.BoundingBox.Intersects (Bounds))
			{
				if (debug)
					MEAT.Platform.Debug ("Intersect check failed.");
				return;
			}

			if (blocks != null)
			{
				if (debug)
					MEAT.Platform.Debug ("Returning block list");
				blocklists.Add (blocks);
			}
			else
			{
				if (debug)
					MEAT.Platform.Debug ("Passing through to sub-segments");
				Segment s = Root as Segment;

				while (s != null)
				{
					s.CollectBlocks (blocklists);
					s = s.next as Segment;
				}
			}
		}

		//	IDisposable members.
		//	Not really needed here but provided for compatibility with
		//	the Sprite Enumerator methods.
		public void Dispose ()
		{
			
		}
	}
}
