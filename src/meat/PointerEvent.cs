using System;

namespace com.alremex.meat
{
	public class PointerEvent
	{
		/// <summary>
		/// Each type is a separate bit, so several can share one int mask.
		/// </summary>
		public const int POINTER_RELEASED = 1;
		public const int POINTER_MOVED = 2;
		public const int POINTER_PRESSED = 4;
		public const int POINTER_ENTER = 8;
		public const int POINTER_EXIT = 16;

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
		/// A time field left unset holds default DateTime, which gives a very large span.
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

		public MEATVector VectorFromPointerPressed
		{
			get
			{
				// Pressed at (10,20) and now at (25,5) gives (15,-15).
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
