/*
 * Axis-aligned rectangle stored as a float array of X, Y, Width and Height at indexes 0 to 3, with
 * an int copy truncated toward zero and cached half sizes. Every write through a property or the
 * indexer updates these together, so reads never recompute. Provides point containment,
 * intersection and union; MEATPolygon uses it for its bounds.
 */
using System;

namespace com.alremex.meat
{
	public class MEATRectangle
	{
		/**************************************
		*************************************
		* PRIVATE FIELDS
		*************************************
		**************************************/
		private float[] frect;
		private int[] irect;
		private float halfwidth_float, halfheight_float;
		private float halfwidth_int,   halfheight_int;
		
		/**************************************
		*************************************
		* CONSTRUCTORS AND PUBLIC METHODS
		*************************************
		**************************************/
		public MEATRectangle () : this(0, 0, 0, 0)
		{
		}
		
		
		/// <summary>
		/// Array indexes for width and height used by the properties and indexer. Field
		/// initialisers run before any constructor body, so these are set before the constructor
		/// below calls Width and Height.
		/// </summary>
		private int WIDTH  = 2;
		private int HEIGHT = 3;
		public const int X_VALUE = 0;
		public const int Y_VALUE = 1;
		public const int WIDTH_VALUE = 2;
		public const int HEIGHT_VALUE = 3;
		public enum Key { X, Y, WIDTH, HEIGHT }
		
		public MEATRectangle(float x, float y, float width, float height)
		{
			// The arrays are created before the setters run, because each setter writes into them.
			frect = new float[4];
			irect = new int[4];
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
		/// <summary>
		/// Copies the cached int and half values directly instead of recomputing them through the
		/// setters, so both rectangles match exactly.
		/// </summary>
		public void CopyFrom( MEATRectangle rect )
		{
			Array.Copy( rect.frect, frect, 4 );
			Array.Copy( rect.irect, irect, 4 );
			halfwidth_float = rect.halfwidth_float;
			halfheight_float = rect.halfheight_float;
			halfwidth_int = rect.halfwidth_int;
			halfheight_int = rect.halfheight_int;
		} // ENDOF METHOD CopyFrom
		
		public bool ContainsPoint( float px, float py )
		{
			// Edges are inclusive: for (0, 0, 10, 10) the point (10, 10) is inside.
			if( px >= frect[0] && px <= frect[0] + frect[WIDTH] && py >= frect[1] && py <= frect[1] + frect[HEIGHT] )
				return true;
	
			return false;
		} // ENDOF METHOD ContainsPoint
		
		/// <summary>
		/// Edges are exclusive: (0, 0, 10, 10) and (10, 0, 5, 5) share only the line x = 10 and do
		/// not intersect.
		/// </summary>
		public bool Intersects( MEATRectangle rect_2 )
		{
			if ( rect_2[0] + rect_2[WIDTH] <= this[0] ) return false;
			if ( rect_2[1] + rect_2[HEIGHT] <= this[1] ) return false;
			if ( rect_2[0] >= this[0] + this[WIDTH] ) return false;
			if ( rect_2[1] >= this[1] + this[HEIGHT] ) return false;
			return true;
		}
		public void UniteWith( MEATRectangle rect_2 )
		{
			MEATRectangle rect_1 = this;
			
			// rect_1 is this, so each maximum is taken before X or Y is overwritten; (0,0,10,10)
			// with (5,-5,10,10) gives (0,-5,15,15).
			float max_x = Math.Max( rect_1.X+rect_1.Width, rect_2.X+rect_2.Width );
			X = Math.Min( rect_1.X, rect_2.X );
			float max_y = Math.Max( rect_1.Y+rect_1.Height, rect_2.Y+rect_2.Height );
			Y = Math.Min( rect_1.Y, rect_2.Y );
			
			Width = max_x-X;
			Height = max_y-Y;
		} // ENDOF METHOD UniteWith
		
		/// <summary>
		/// Same result as UniteWith, but in a new rectangle, leaving both inputs unchanged.
		/// </summary>
		public static MEATRectangle Union( MEATRectangle rect_1, MEATRectangle rect_2 )
		{
			float x     = Math.Min( rect_1.X, rect_2.X );
			float max_x = Math.Max( rect_1.X+rect_1.Width,  rect_2.X+rect_2.Width  );
			float y     = Math.Min( rect_1.Y, rect_2.Y );
			float max_y = Math.Max( rect_1.Y+rect_1.Height, rect_2.Y+rect_2.Height );
	
			return new MEATRectangle( x, y, max_x - x, max_y - y );
		} // ENDOF METHOD Union
		
		/**************************************
		*************************************
		* PUBLIC PROPERTIES
		*************************************
		**************************************/
		public float X
		{
			set
			{
				frect[0] = value;
				// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
				irect[0] = (int) value;
			}
			
			get
			{
				return frect[0];
			}
		}
		public float Y
		{
			set
			{
				frect[1] = value;
				irect[1] = (int) value;
			}
			
			get
			{
				return frect[1];
			}
		}
		public float Width
		{
			set
			{
				frect[WIDTH] = value;
				irect[WIDTH] = (int) value;
				
				halfwidth_float = value/2;
				// The int half size halves the truncated width with integer division, so 7.8 gives
				// 7 and then 3.
				halfwidth_int = irect[WIDTH]/2;
			}
			
			get
			{
				return frect[WIDTH];
			}
		}
		public float Height
		{
			set
			{
				frect[HEIGHT] = value;
				irect[HEIGHT] = (int) value;
				halfheight_float = value/2;
				halfheight_int = irect[HEIGHT]/2;
			}
			
			get
			{
				return frect[HEIGHT];
			}
		}
		
		public int IntX { get { return irect[0]; } }
		public int IntY { get { return irect[1]; } }
		public int IntWidth { get { return irect[WIDTH]; } }
		public int IntHeight { get { return irect[HEIGHT]; } }
		
		public float HalfWidth { get { return halfwidth_float; } }
		public float HalfHeight { get { return halfheight_float; } }
		public float HalfWidthInt { get { return halfwidth_int; } }
		public float HalfHeightInt { get { return halfheight_int; } }
		
		/// <summary>
		/// Returns a new array, so changes to it do not reach the stored values.
		/// </summary>
		public int[] ToIntArray()
		{
			int[] temp_arr = new int[4];
			Array.Copy( irect, temp_arr, 4 );
			return temp_arr;
		} // ENDOF METHOD ToIntArray
		
		public float[] ToFloatArray()
		{
			float[] temp_arr = new float[4];
			Array.Copy( frect, temp_arr, 4 );
			return temp_arr;
		} // ENDOF METHOD ToFloatArray
		
		public float Right
		{
			get
			{
				return X + Width;
			}
		} // ENDOF PROPERTY Right
		
		public float Bottom
		{
			get
			{
				return Y + Height;
			}
		} // ENDOF PROPERTY Bottom
		
		/**************************************
		*************************************
		* PUBLIC PROPERTIES
		*************************************
		**************************************/
		public float this[int key]
		{
			// Index 0 to 3 maps to X, Y, Width and Height; any other index throws.
			get
			{
				if( key >= 0 && key < 4 )
					return frect[key];
				else
					throw new Exception( "Illegal Index " + key + " in rectangle." );
			} // ENDOF GET
			// Width and height go through their properties so the half sizes stay in step; X and Y
			// write only the two arrays.
			set
			{
				if( key >= 0 && key < 4 )
				{
					frect[key] = value;
					irect[key] = (int) value;
					if( key == WIDTH ) Width = value;
					if( key == HEIGHT ) Height = value;
				} else
					throw new Exception( "Illegal Index " + key + " in rectangle." );
			}
		} // ENDOF PROPERTY this[]
		
		public override String ToString()
		{
			return String.Format("[MEATRectangle: X={0}, Y={1}, Width={2}, Height={3}",X,Y,Width,Height);
		} // ENDOF METHOD ToString
	} // ENDOF CLASS MEATRectangle
} // ENDOF NAMESPACE
