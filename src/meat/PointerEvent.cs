/*
 * Holds one pointer reading: its position, where the pointer went down, the previous drag point,
 * its id, its event type and three timestamps, from which the properties derive elapsed times and
 * offset vectors.
 */
using System;

namespace com.alremex.meat
{
	public class PointerEvent
	{
		/// <summary>
		/// The raw event types are distinct powers of two, so each has its own bit.
		/// </summary>
		public const int POINTER_RELEASED = 1;
		public const int POINTER_MOVED = 2;
		public const int POINTER_PRESSED = 4;
		public const int POINTER_ENTER = 8;
		public const int POINTER_EXIT = 16;
		/// <summary>
		/// The names the scenes, menus and controllers test, as the events the platform sends:
		/// a drag arrives as a move, and a move onto a new sprite as an enter.
		/// </summary>
		public const int PRESSED = POINTER_PRESSED;
		public const int RELEASED = POINTER_RELEASED;
		public const int MOVED = POINTER_MOVED;
		public const int OVER = POINTER_ENTER;
		public const int OUT = POINTER_EXIT;
		/// <summary>
		/// DRAGGED and POINTER_DRAGGED equal MOVED, so a type test alone cannot tell a drag from a
		/// plain move.
		/// </summary>
		public const int DRAGGED = POINTER_MOVED;
		public const int SLID = POINTER_ENTER;
		public const int POINTER_DRAGGED = POINTER_MOVED;
		public const int D = POINTER_PRESSED;
		public const int R = POINTER_RELEASED;

		public int X;
		public int Y;
		public int PointerDownX;
		public int PointerDownY;
		public int LastDragX;
		public int LastDragY;
		public int Id;
		public int EventType;
		public DateTime time_pointer_pressed;
		public DateTime time;
		public DateTime time_last_event;

		public DateTime TimePointerPressed
		{
			get
			{
				return time_pointer_pressed;
			}
		}

		public DateTime LastEventTime
		{
			get
			{
				return time_last_event;
			}
		}

		public DateTime Time
		{
			get
			{
				return time;	
			}
		}
		/// <summary>
		/// Current time minus the previous event's time; for example, events 40 ms apart give a 40
		/// ms span.
		/// </summary>
		public TimeSpan TimeSinceLastEvent
		{
			get
			{
				return time - time_last_event;
			}
		}

		public TimeSpan TimeSincePointerPressed
		{
			get
			{
				return time - time_pointer_pressed;
			}
		}

		/// <summary>
		/// Offset from the press point to now; pressed at (10,20) and now at (15,18) gives (5,-2).
		/// </summary>
		public MEATVector VectorFromPointerPressed
		{
			get
			{
				return new MEATVector(X - PointerDownX, Y - PointerDownY);
			}
		}

		public MEATVector VectorFromLastDrag
		{
			get
			{
				return new MEATVector (X - LastDragX, Y - LastDragY);
			}
		}

		public PointerEvent()
		{
		}

	}
}
