/*
 * Keeps a closed polygon as raw points plus derived side and corner vectors, applies scale, then
 * rotation, then translation to them, and tests it against circles and other polygons with
 * separating-axis checks. Changes to ScaleX, ScaleY or Rotation only set the recal flag; bounds
 * reads, collision tests, point tests and drawing rebuild the transformed vectors first, while
 * SetLocation shifts them at once by the change in location. Each collision query resets
 * min_overlap and lets SATAxisTest record the smallest overlap and its two normals in instance
 * fields. It then turns that record into a Collision, or returns null when the bounding boxes miss
 * or a tested axis separates the shapes.
 */
using System;

namespace com.alremex.meat
{
	public class MEATPolygon
	{
		/// <summary>
		/// Untransformed coordinates, one {x, y} pair per vertex; sides and corners are rebuilt
		/// from these each time, so scaling and rotation never compound across recalculations.
		/// </summary>
		private float[][] points;
		public MEATColor color = MEATColor.Red;
		/// <summary>
		/// sides[i] runs from vertex i to vertex i+1 and the last one back to vertex 0; corners[i]
		/// ends at vertex i. Both hold transformed positions once CalculateScaleAndRotation has
		/// run.
		/// </summary>
		private MEATVector[] sides;
		private MEATVector[] corners;
		/// <summary>
		/// Box around the corner end points, including the current location offset once SetLocation
		/// has applied it.
		/// </summary>
		private MEATRectangle bounds;
		private float rotation;
		private float scale_x;
		private float scale_y;
		private bool is_rect;
		/// <summary>
		/// Set when scale or rotation changes and cleared by CalculateScaleAndRotation; readers
		/// check it before using sides, corners or bounds.
		/// </summary>
		private bool recal;
		/// <summary>
		/// Current translation; SetLocation needs the previous value to undo it before applying the
		/// new one.
		/// </summary>
		private float[] loc = new float[2];
		/// <summary>
		/// Scratch vectors reused by the circle test and its drawing helper, so each call
		/// overwrites them.
		/// </summary>
		private MEATVector circle_axis = new MEATVector();
		private MEATVector circle_ctr = new MEATVector();
		
		/// <summary>
		/// Smallest overlap found by the current collision query; SATAxisTest updates it and
		/// CollidesWith resets it.
		/// </summary>
		private MEATPolygon.VertexOverlap min_overlap;
		
		/// <summary>
		/// Normals of the winning axis and the two shapes passed to SATAxisTest when it was
		/// recorded; CollidesWith copies them into the Collision.
		/// </summary>
		private float[] axis_a, axis_b;
		private Object object_a, object_b;
		
		private struct VertexOverlap
		{
			/// <summary>
			/// The squared fields are filled per axis, and the plain fields only by CalculateSqrts
			/// once the winning axis is known.
			/// </summary>
			internal float halfwidth_a_squared, 
				     halfwidth_b_squared, 
				     distance_between_centres_squared, 
				     overlap_squared,
				     halfwidth_a,
				     halfwidth_b,
				     distance_between_centres,
				     overlap;
			
			/// <summary>
			/// The overlap is the sum of the two half-widths less the distance between centres;
			/// squares 4, 9 and 16 give 2 + 3 - 4 = 1.
			/// </summary>
			internal void CalculateSqrts()
			{
				halfwidth_a = (float) Math.Sqrt(halfwidth_a_squared);
				halfwidth_b = (float) Math.Sqrt(halfwidth_b_squared);
				distance_between_centres = (float) Math.Sqrt(distance_between_centres_squared);
				overlap = (halfwidth_a + halfwidth_b) - distance_between_centres;
			}
		} // ENDOF STRUCT VertexOverlap
		
		/// <summary>
		/// Vectors and bounds come straight from the raw points here, since scale 1, rotation 0 and
		/// location 0 leave them unchanged; a null array leaves both to AddPoint.
		/// </summary>
		public MEATPolygon( float[][] points )
		{
			rotation = 0;
			scale_x = 1;
			scale_y = 1;
			this.points = points;
			is_rect = false;
			bounds = new MEATRectangle();
			
			if( points != null )
			{
				InitVectorsFromPoints();
				CalculateBounds();
			}
		} // ENDOF CONSTRUCTOR
		
		/// <summary>
		/// Starts with no points, so sides and corners stay null until the first AddPoint; geometry
		/// methods need at least one point before use.
		/// </summary>
		public MEATPolygon()
		{
			rotation = 0;
			scale_x = 1;
			scale_y = 1;
			points = points;
			is_rect = false;
			bounds = new MEATRectangle();
		} // ENDOF CONSTRUCTOR
		
		/// <summary>
		/// Each call grows the array by one, copying the existing vertex references, and rebuilds
		/// sides, corners and bounds from the raw points. With a single point, the only side starts
		/// and ends at that point.
		/// </summary>
		public void AddPoint( float x, float y )
		{
			if( points == null )
			{
				points = new float[1][];
				points[0] = new float[2];
				points[0][0] = x;
				points[0][1] = y;
			}
			else
			{
				float[][] new_points = new float[points.Length+1][];
				Array.Copy( points, new_points, points.Length );
				new_points[new_points.Length-1] = new float[2];
				new_points[new_points.Length-1][0] = x;
				new_points[new_points.Length-1][1] = y;
				points = new_points;
			}
			
			InitVectorsFromPoints();
			CalculateBounds();
		}
		
		/// <summary>
		/// rect[0] to rect[3] are X, Y, Width and Height through the MEATRectangle indexer.
		/// </summary>
		public MEATPolygon( MEATRectangle rect ) : this( rect[0], rect[1], rect[2], rect[3] )
		{
		} // ENDOF CONSTRUCTOR
		
		/// <summary>
		/// Builds the vertices in order (x, y), (x+w, y), (x+w, y+h), (x, y+h); 10, 20, 30, 40
		/// gives (10,20), (40,20), (40,60), (10,60). is_rect enables FromRect and the bounding-box
		/// shortcut in ContainsPoint.
		/// </summary>
		public MEATPolygon( float x, float y, float width, float height )
		{
			rotation = 0;
			scale_x = 1;
			scale_y = 1;
			
			is_rect = true;
			bounds = new MEATRectangle( x, y, width, height );
			
			points = new float[4][];
			points[0] = new float[] { bounds[0],                bounds[1] };
			points[1] = new float[] { bounds[0] + bounds[2], bounds[1] };
			points[2] = new float[] { bounds[0] + bounds[2], bounds[1] + bounds[3] };
			points[3] = new float[] { bounds[0],                bounds[1] + bounds[3] };
			InitVectorsFromPoints();
			// Runs the full scale, rotation and location path so positions and bounds reflect the
			// current settings.
			CalculateScaleAndRotation();
		} // ENDOF CONSTRUCTOR
		
		/// <summary>
		/// Reshapes a rectangle polygon in place: the existing point arrays and four vectors are
		/// overwritten rather than reallocated, then scale, rotation and location are applied
		/// again. Throws for polygons not built as rectangles.
		/// </summary>
		public void FromRect( float x, float y, float width, float height )
		{
			if( ! IsRect )
				throw new Exception( "This Polygon is not a Rectangle!!" );
			
			bounds.X = x;
			bounds.Y = y;
			bounds.Width = width;
			bounds.Height = height;
			
			points[0][0] = bounds[0];
			points[0][1] = bounds[1];
			
			points[1][0] = bounds[0] + bounds[2];
			points[1][1] = bounds[1];
			
			points[2][0] = bounds[0] + bounds[2];
			points[2][1] = bounds[1] + bounds[3];
			
			points[3][0] = bounds[0];
			points[3][1] = bounds[1] + bounds[3];
			
			// Same side and corner layout as InitVectorsFromPoints, using SetVector on the
			// existing vectors.
			for (int i=0; i<points.Length-1; i++)
			{
				sides[i].SetVector( points[i][0], points[i][1], points[i+1][0], points[i+1][1] );
				corners[i].SetVector( points[i][0], points[i][1] );
			}
			
			sides [points.Length-1].SetVector( points[points.Length-1][0], points[points.Length-1][1], points[0][0], points[0][1] );
			corners [points.Length-1].SetVector( points[points.Length-1][0], points[points.Length-1][1] );
			CalculateScaleAndRotation();
		}
		
		/// <summary>
		/// A rectangle is rebuilt from raw vertices 0, 2 and 3, so width is points[2].x -
		/// points[0].x and height points[3].y - points[0].y; any other clone keeps a reference to
		/// this same points array.
		/// </summary>
		public MEATPolygon Clone()
		{
			MEATPolygon clone;
			if( ! IsRect )
				clone = new MEATPolygon( points );
			else
				clone = new MEATPolygon( points[0][0], points[0][1], points[2][0]-points[0][0], points[3][1]-points[0][1] );
			
			// These setters mark the clone for recalculation only when a value differs from its
			// defaults; SetLocation then shifts its vectors immediately.
			clone.Rotation = rotation;
			clone.ScaleX = scale_x;
			clone.ScaleY = scale_y;
			clone.SetLocation( loc[0], loc[1]);
			
			return clone;
		}
		
		/// <summary>
		/// Allocates fresh vectors, discarding any transform held by the old ones; side i joins
		/// point i to point i+1 and the last side closes the loop back to point 0.
		/// </summary>
		private void InitVectorsFromPoints()
		{
			sides = new MEATVector[points.Length];
			corners = new MEATVector[points.Length];
			
			for (int i=0; i<points.Length-1; i++)
			{
				sides[i] = new MEATVector( points[i][0], points[i][1], points[i+1][0], points[i+1][1] );
				corners[i] = new MEATVector( points[i][0], points[i][1] );
			}
			
			sides [points.Length-1] = new MEATVector( points[points.Length-1][0], points[points.Length-1][1], points[0][0], points[0][1] );
			corners [points.Length-1] = new MEATVector( points[points.Length-1][0], points[points.Length-1][1] );
		} // ENDOF METHOD InitVectorsFromPoints
		
		/// <summary>
		/// Rebuilds transformed geometry from the raw points: each point is scaled about (0,0),
		/// rotated about (0,0) by the angle converted with MEATVector.ToRadians, then written into
		/// the vectors, with location applied last. sin 0 and cos 1 mean no rotation, so the trig
		/// calls are skipped when rotation is 0.
		/// </summary>
		private void CalculateScaleAndRotation()
		{
			float      sin    = 0;
			float   cos    = 1;
			if( rotation != 0 )
			{
				float rot_fl = MEATVector.ToRadians( rotation );
				sin = (float) Math.Sin( rot_fl );
				cos = (float) Math.Cos( rot_fl );
			}
			
			MEATVector[] corners = this.corners;
			MEATVector[] sides = this.sides;
			
			float point_x, point_y;
			for( int i=0; i<points.Length; i++ )
			{
				point_x = points[i][0];
				point_y = points[i][1];
				
				// SCALE
				point_x *= scale_x;
				point_y *= scale_y;
				
				// ROTATE
				if( rotation != 0 )
					RotatePoint( ref point_x, ref point_y, sin, cos );
				
				// TRANSLATE
				corners[i].MoveEndPoint( point_x, point_y );
				// Each transformed point is the end of corner i, the start of side i and, below,
				// the end of side i-1.
				sides[i].MoveOrigin( point_x, point_y );
				
				// SECOND PUT
				if( i > 0 )
					sides[i-1].MoveEndPoint( point_x, point_y );
			}
			// The last side is closed onto the start of side 0, which the loop set on its first
			// pass.
			sides[sides.Length-1].MoveEndPoint( sides[ 0 ].Origin[ 0 ], sides[0].Origin[ 1 ] );
			
			// Bounds are measured before the location is added back; SetLocation then shifts them
			// by loc.
			CalculateBounds();
			
			float set_z = loc[0];
			float set_y = loc[1];
			// Zeroing loc makes SetLocation subtract nothing and add the full offset onto the
			// freshly rebuilt vectors, so loc (5,3) becomes a shift of exactly (5,3). When loc is
			// (0,0), SetLocation returns at once and no shift is needed.
			loc[0]=loc[1]=0;
			
			SetLocation( set_z, set_y );
			
			recal = false;
		} // ENDOF METHOD CalculateScaleAndRotation
		
		/// <summary>
		/// 2D rotation by the given sine and cosine; the temporaries keep the original x for the y
		/// term. With sin 1 and cos 0, (1, 0) becomes (0, 1).
		/// </summary>
		public static void RotatePoint( ref float fp_x, ref float fp_y, float fp_sin, float fp_cos )
		{
			float tmp_x = fp_cos * fp_x - fp_sin * fp_y;
			float tmp_y = fp_sin * fp_x + fp_cos * fp_y;
			fp_x = tmp_x;
			fp_y = tmp_y;
		} // ENDOF METHOD RotatePoint
		
		/// <summary>
		/// Scans the end points of corners, so it reflects whatever transform those vectors
		/// currently hold. Starting from float.MaxValue and float.MinValue lets the first corner
		/// set all four extremes; writing width and height through the indexer also updates the
		/// rectangle's half sizes.
		/// </summary>
		private void CalculateBounds()
		{
			float min_x, min_y;
			min_x = min_y = float.MaxValue;
			float max_x, max_y;
			max_x = max_y = float.MinValue;
			
			foreach( MEATVector side in corners )
			{
				var side_ep = side.EndPoint;
				
				if( side_ep[0] < min_x )
					min_x = side_ep[0];
				if( side_ep[0] > max_x )
					max_x = side_ep[0];
				
				if( side_ep[1] < min_y )
					min_y = side_ep[1];
				if( side_ep[1] > max_y )
					max_y = side_ep[1];
			} // ENDOF FOREACH SIDE
			
			bounds[0] = min_x;
			bounds[1] = min_y;
			bounds[2] = max_x-min_x;
			bounds[3] = max_y-min_y;
		} // ENDOF METHOD CalculateBounds
		
		/// <summary>
		/// Projection onto the left normal of mv, the form used for axes built from sides.
		/// </summary>
		private void ProjectOntoNormalOf( MEATVector mv, out float min_x, out float min_y, out float max_x, out float max_y )
		{
			ProjectOnto( mv, out min_x, out min_y, out max_x, out max_y, true );
		} // ENDOF METHOD ProjectOntoNormalOf
		
		/// <summary>
		/// Projects every corner onto mv, or onto its left normal, and returns the two end points
		/// of the shadow as x and y pairs. Coordinates are compared after multiplying by the sign
		/// of the matching axis component, with zero counted as positive, and each extreme is kept
		/// as a whole point that is replaced when either coordinate passes it. Flipping back and
		/// swapping then ensures min &lt;= max for each coordinate.
		/// </summary>
		private void ProjectOnto( MEATVector mv, out float min_x, out float min_y, out float max_x, out float max_y, bool normal )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			var normalized = normal ? mv.LeftNormal : mv.Vector;
			int[] normalized_sign = new int[] { normalized[0] < 0 ? -1 : 1, normalized[1] < 0 ? -1 : 1 };
			
			min_x = min_y = float.MaxValue;
			max_x = max_y = float.MinValue;
			
			for (int i=0; i<corners.Length; i++)
			{
				float[] proj;
				if( normal )
					proj = corners[i].ProjectOntoNormalOf( mv );
				else
					proj = corners[i].ProjectOnto( mv );
				
				float proj_x = proj[0]*normalized_sign[0];
				float proj_y = proj[1]*normalized_sign[1];
				
				if( proj_x < min_x || proj_y < min_y )
				{
					min_x = proj_x;
					min_y = proj_y;
				}
				
				if( proj_x > max_x || proj_y > max_y)
				{
					max_x = proj_x;
					max_y = proj_y;
				}
			} // ENDOF FOREACH CORNER
			
			min_x = min_x * normalized_sign[0];
			min_y = min_y * normalized_sign[1];
			max_x = max_x * normalized_sign[0];
			max_y = max_y * normalized_sign[1];
			
			if(min_x > max_x)
			{
				float tmp = max_x;
				max_x = min_x;
				min_x = tmp;
			}
			if(min_y > max_y)
			{
				float tmp = max_y;
				max_y = min_y;
				min_y = tmp;
			}
		} // ENDOF METHOD ProjectOnto
		
		/// <summary>
		/// Separating-axis test against a circle. After the bounding-box check, the axis from the
		/// nearest corner to the circle centre is tried first, then the left normal of every side;
		/// on each axis the circle's interval is its projected centre plus and minus the scaled
		/// radius times the absolute axis component.
		/// </summary>
		public Collision CollidesWith( MEATCircle circle )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			if( ! BoundingBox.Intersects( circle.BoundingBox) )
				return null;
			
			min_overlap.overlap_squared = float.MaxValue;
			
			float vertex_min_dist = float.MaxValue;
			float[] min_vert = new float[] { float.MaxValue, float.MaxValue };
			
			// Nearest corner by Manhattan distance |dx| + |dy|; a corner at (0,0) and centre (3,4)
			// give 7. On ties the earlier corner is kept.
			for( int i=0; i<corners.Length; i++ )
			{
				MEATVector v = corners[i];
				float dist = Math.Abs( v.EndPoint[0]-circle.CentreX ) + Math.Abs( v.EndPoint[1]-circle.CentreY );
				if( dist < vertex_min_dist )
				{
					vertex_min_dist = dist;
					min_vert[0] = v.EndPoint[0];
					min_vert[1] = v.EndPoint[1];
				} // ENDOF IF < MIN_DIST
			} // ENDOF FOREACH CORNER
			
			
			// CIRCLE SAT
			circle_axis.MoveOrigin( min_vert[0], min_vert[1] );
			circle_axis.MoveEndPoint( circle.CentreX, circle.CentreY );
			circle_ctr.MoveEndPoint(  circle.CentreX  , circle.CentreY );
			var pct = circle_ctr.ProjectOnto(circle_axis);
			var pct_norm = circle_axis.Normalized;
			
			float circ_min_p_x, circ_min_p_y, circ_max_p_x, circ_max_p_y;
			circ_min_p_x = pct[0] - Math.Abs(pct_norm[0] * circle.RadiusScaled);
			circ_min_p_y = pct[1] - Math.Abs(pct_norm[1] * circle.RadiusScaled);
			circ_max_p_x = pct[0] + Math.Abs(pct_norm[0] * circle.RadiusScaled);
			circ_max_p_y = pct[1] + Math.Abs(pct_norm[1] * circle.RadiusScaled);
			
			float verts_min_p_x, verts_min_p_y, verts_max_p_x, verts_max_p_y;
			// The polygon is projected onto this axis itself, not onto its normal, to match the
			// circle's interval above.
			ProjectOnto( circle_axis, out verts_min_p_x, out verts_min_p_y, out verts_max_p_x, out verts_max_p_y, false );
			
			float[] axis_normal = circle_axis.RightNormal;
			// circle_axis is then replaced by its right normal placed at the origin; SATAxisTest
			// picks the compared coordinate from this vector and records its normals as the
			// collision directions.
			circle_axis.MoveOrigin( 0, 0 );
			circle_axis.MoveEndPoint( axis_normal[0], axis_normal[1] );
			
			if( ! SATAxisTest( circle, this, circ_min_p_x, circ_min_p_y, circ_max_p_x, circ_max_p_y, verts_min_p_x, verts_min_p_y, verts_max_p_x, verts_max_p_y, circle_axis ) )
				return null;
			
			// Variable roles are swapped here: circ_ holds the polygon's interval and verts_ the
			// circle's, matching the argument order this, circle.
			foreach( MEATVector mv in sides )
			{
				ProjectOntoNormalOf( mv, out circ_min_p_x, out circ_min_p_y, out circ_max_p_x, out circ_max_p_y );
				var circ_pr = circle_ctr.ProjectOntoNormalOf( mv );
				pct_norm = mv.LeftNormal;
				verts_min_p_x = circ_pr[0] - Math.Abs(pct_norm[0] * circle.RadiusScaled);
				verts_min_p_y = circ_pr[1] - Math.Abs(pct_norm[1] * circle.RadiusScaled);
				verts_max_p_x = circ_pr[0] + Math.Abs(pct_norm[0] * circle.RadiusScaled);
				verts_max_p_y = circ_pr[1] + Math.Abs(pct_norm[1] * circle.RadiusScaled);
				
				if( ! SATAxisTest( this, circle, circ_min_p_x, circ_min_p_y, circ_max_p_x, circ_max_p_y, verts_min_p_x, verts_min_p_y, verts_max_p_x, verts_max_p_y, mv ) )
					return null;
			}
			
			// Null when every axis overlapped but none recorded an overlap below the starting
			// value.
			if( min_overlap.overlap_squared == float.MaxValue )
				return null;
			
			min_overlap.CalculateSqrts();
				
			return new Collision( min_overlap.overlap, axis_a[0], axis_a[1], object_a, axis_b[0], axis_b[1], object_b );
		} // ENDOF METHOD CollidesWith
		
		/// <summary>
		/// Polygon against polygon: bounding boxes first, then the side normals of this polygon and
		/// of the other. Both SATTest calls run on this instance, so the best overlap and its
		/// normals collect here even while the other polygon's axes are tested; ProjectOnto
		/// recalculates either polygon whose recal flag is set.
		/// </summary>
		public Collision CollidesWith( MEATPolygon polygon )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			min_overlap.overlap_squared = float.MaxValue;
			
			if( ! bounds.Intersects( polygon.BoundingBox) )
				return null;
			
			if( ! SATTest( this, polygon ) )
				return null;
			if( ! SATTest( polygon, this ) )
				return null;
				
			min_overlap.CalculateSqrts();
				
			return new Collision( min_overlap.overlap, axis_a[0], axis_a[1], object_a, axis_b[0], axis_b[1], object_b );
			
		} // ENDOF METHOD CollidesWith
		
		/// <summary>
		/// Tries every side normal of poly1, projecting both polygons onto it; the first axis with
		/// no overlap ends the test with false.
		/// </summary>
		private bool SATTest( MEATPolygon poly1, MEATPolygon poly2 )
		{
			float poly1_min_p_x, poly1_min_p_y, poly1_max_p_x, poly1_max_p_y;
			float poly2_min_p_x, poly2_min_p_y, poly2_max_p_x, poly2_max_p_y;
			foreach( MEATVector seperating_axis in poly1.sides )
			{
				poly1.ProjectOntoNormalOf( seperating_axis, out poly1_min_p_x, out poly1_min_p_y, out poly1_max_p_x, out poly1_max_p_y );
				poly2.ProjectOntoNormalOf( seperating_axis, out poly2_min_p_x, out poly2_min_p_y, out poly2_max_p_x, out poly2_max_p_y );
				
				if( ! SATAxisTest( poly1, poly2, 
						poly1_min_p_x, poly1_min_p_y, poly1_max_p_x, poly1_max_p_y,
						poly2_min_p_x, poly2_min_p_y, poly2_max_p_x, poly2_max_p_y,
						seperating_axis ) )
					return false;
			} // ENDOF FOREACH POLY1 AXIS
			
			return true;
		} // ENDOF METHOD SATTest
		
		/// <summary>
		/// Decides whether two intervals overlap on one axis and, when they do, records the overlap
		/// if it is the smallest so far. For an axis with no y component the y coordinates are
		/// compared, otherwise the x ones; axis_index remembers which.
		/// </summary>
		private bool SATAxisTest( Object obj1, Object obj2, float min_x, float min_y, float max_x, float max_y, float p_min_x, float p_min_y, float p_max_x, float p_max_y, MEATVector axis )
		{
			float min, max, p_min, p_max;
			int axis_index;
			
			if( axis.Vector[1] != 0 )
			{
				min = min_x;
				max = max_x;
				p_min = p_min_x;
				p_max = p_max_x;
				axis_index = 0;
			} else
			{
				min = min_y;
				max = max_y;
				p_min = p_min_y;
				p_max = p_max_y;
				axis_index = 1;
			}
			
	
			// Four cases: this max inside the other interval, this min inside it, this containing
			// the other, or the other containing this. The inner checks are strict, so intervals
			// that only touch count as separated: [0,5] and [5,9] fail all four.
			if(
				( (max > p_min) && (max < p_max) ) ||
				( (min < p_max) && (min > p_min) ) ||
				( (min <= p_min) && (max >= p_max) ) ||
				( (p_min <= min) && (p_max >= max) )
			   )
			{
				// Find Overlap on Axis
				
				// HALFWIDTHS
				float half_a 	= (max_x-min_x)/2;
				// The size uses both coordinates: each half-width is half the diagonal of the
				// interval's x and y extent, and the overlap is the two half-widths less the
				// distance between midpoints. For [0,4] and [3,9] on x alone, 2 + 3 - |6 - 2| = 1.
				float half_b 	= (max_y-min_y)/2;
				float half_p_a 	= (p_max_x-p_min_x)/2;
				float half_p_b 	= (p_max_y-p_min_y)/2;
				
				// AXIS MIDPOINTS
				float mid_x 	= min_x + half_a;
				float mid_y 	= min_y + half_b;
				float mid_p_x 	= p_min_x + half_p_a;
				float mid_p_y 	= p_min_y + half_p_b;
				
				// HALFWIDTHS SQUARED
				float half_a_squared    = half_a*half_a + half_b*half_b;
				float half_b_squared    = half_p_a*half_p_a + half_p_b*half_p_b;
				
				float distance_between_mids_squared = (mid_p_x-mid_x) * (mid_p_x-mid_x) + (mid_p_y-mid_y) * (mid_p_y-mid_y);
				
				float overlap_on_axis = (float) ( Math.Sqrt( half_a_squared ) + Math.Sqrt( half_b_squared ) - Math.Sqrt( distance_between_mids_squared ) );
				// Multiplying by the absolute value keeps the sign, so a negative overlap stays
				// negative once squared; -2 gives -4.
				float overlap_squared = overlap_on_axis * Math.Abs( overlap_on_axis );
				
				if( overlap_squared < min_overlap.overlap_squared )
				{
					min_overlap.overlap_squared = overlap_squared;
					min_overlap.distance_between_centres_squared = distance_between_mids_squared;
					min_overlap.halfwidth_a_squared = half_a_squared;
					min_overlap.halfwidth_b_squared = half_b_squared;
					
					var axis_normal = axis.LeftNormal;
					var axis_normal_r = axis.RightNormal;
					object_a = obj1;
					object_b = obj2;
					// axis_a becomes whichever normal points, in the compared coordinate, away
					// from obj2's interval: toward lower values when obj1's interval starts first,
					// toward higher values otherwise. axis_b is the normal not chosen.
					if( min < p_min )
					{
						if( axis_normal[axis_index] < 0 )
						{
							axis_a = axis_normal;
							axis_b = axis_normal_r;
						} else
						{
							axis_a = axis_normal_r;
							axis_b = axis_normal;
						} // ENDOF IF AXIS NORMAL [ AXIS_INDEX ] < 0
					} else
					{
						if( axis_normal[axis_index] > 0 )
						{
							axis_a = axis_normal;
							axis_b = axis_normal_r;
						} else
						{
							axis_a = axis_normal_r;
							axis_b = axis_normal;
						} // ENDOF IF AXIS NORMAL [ AXIS_INDEX ] > 0
					} // ENDOF IF POLY1 AXIS MIN IS SMALLER THAN POLY2 AXIS MIN
				}
			} else
			{
				return false;
			}
			
			return true;
		} // ENDOF METHOD SATAxisTest
		
		/// <summary>
		/// Moves the polygon by the difference between old and new locations: old offsets are
		/// subtracted from bounds, side origins and corner end points, then the new ones added, so
		/// (2,0) to (5,1) nets a shift of (3,1). It leaves recal alone and works on the current
		/// transformed vectors.
		/// </summary>
		public void SetLocation( float x, float y )
		{
			if( loc[0]==x && loc[1]==y )
				return;
			
			bounds[0] -= loc[0];
			bounds[1] -= loc[1];
			for( int i=0; i<sides.Length; i++ )
			{
				sides[i].SetOrigin( sides[i].Origin[0]-loc[0], sides[i].Origin[1]-loc[1] );
				corners[i].MoveEndPoint( corners[i].EndPoint[0]-loc[0], corners[i].EndPoint[1]-loc[1] );
			} // ENDOF FOREACH SIDE
			
			loc[0] = x;
			loc[1] = y;
			
			bounds[0] += loc[0];
			bounds[1] += loc[1];
			for( int i=0; i<sides.Length; i++ )
			{
				sides[i].SetOrigin( sides[i].Origin[0]+loc[0], sides[i].Origin[1]+loc[1] );
				corners[i].MoveEndPoint( corners[i].EndPoint[0]+loc[0], corners[i].EndPoint[1]+loc[1] );
			} // ENDOF FOREACH SIDE
		} // ENDOF METHOD SetLocation
		
		/// <summary>
		/// Axis-aligned rectangles use the bounding box, edges included; any other shape moves the
		/// shared MEATCircle.point to (x, y) and runs the circle collision test, which also
		/// overwrites this polygon's collision fields.
		/// </summary>
		public bool ContainsPoint( float x, float y )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			if( IsAxisAlignedRect )
				return BoundingBox.ContainsPoint( x, y );
			
			MEATCircle.point.SetLocation( x, y );
			return CollidesWith( MEATCircle.point ) != null;
		} // ENDOF METHOD ContainsPoint
		
		/// <summary>
		/// Scale, like Rotation below, takes effect at the next recalculation; setting the current
		/// value again leaves recal unchanged.
		/// </summary>
		public float ScaleX
		{
			set
			{
				if( scale_x == value )
					return;
				scale_x = value;
				recal = true;
			}
			
			get
			{
				return scale_x;
			}
		} // ENDOF PROPERTY ScaleX
		
		public float ScaleY
		{
			set
			{
				if( scale_y == value )
					return;
				scale_y = value;
				recal = true;
			}
			
			get
			{
				return scale_y;
			}
		} // ENDOF PROPERTY ScaleY
		
		/// <summary>
		/// Converted with MEATVector.ToRadians before use; any nonzero value also makes
		/// IsAxisAlignedRect false.
		/// </summary>
		public float Rotation
		{
			set
			{
				if( rotation == value )
					return;
				rotation = value;
				recal = true;
			}
			get
			{
				return rotation;
			}
		} // ENDOF PROPERTY Rotation
		
		/// <summary>
		/// Recalculates first when recal is set, so the box matches current scale and rotation; the
		/// rectangle returned is the instance the polygon keeps updating.
		/// </summary>
		public MEATRectangle BoundingBox
		{
			get
			{
				if( recal )
					CalculateScaleAndRotation();
				return bounds;
			}
		} // ENDOF PROPERTY BoundingBox
		
		public bool IsRect
		{
			get
			{
				return is_rect;
			}
		} // ENDOF PROPERTY IsRect
		
		/// <summary>
		/// Scaling keeps a rectangle axis-aligned, so only rotation is checked.
		/// </summary>
		public bool IsAxisAlignedRect
		{
			get
			{
				return is_rect && rotation==0;
			}
		} // ENDOF PROPERTY IsAxisAlignedRect
		
		/// <summary>
		/// Draws each side and a small circle at each corner, offset by (h, v); Movie.Round
		/// converts the float positions for Graphics.
		/// </summary>
		public void Draw( Graphics g, float h, float v )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			for (int i=0; i<sides.Length; i++)
			{
				sides[i].Draw( g, h, v );
				g.DrawCircle( Movie.Round(corners[i].EndPoint[0] + h), Movie.Round(corners[i].EndPoint[1] + v), 2 );
			}
		} // ENDOF METHOD Draw
		
		/// <summary>
		/// Each left normal is drawn from (h, v) rather than from its side, stretched by 1000.
		/// </summary>
		public void DrawNormals( Graphics g, float h, float v )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			for (int i=0; i<sides.Length; i++)
			{
				float[] normal = sides[i].LeftNormal;
				
				g.SetColor( color );
				g.DrawLine( 
					Movie.Round( h ),
					Movie.Round( v ),
					Movie.Round( h + normal[0]*1000 ),
					Movie.Round( v + normal[1]*1000 ) );
			} // ENDOF FOREACH SIDE
		} // ENDOF METHOD DrawNormals
		
		/// <summary>
		/// Marks the ends of poly's shadow on the side normals of this polygon, in poly's colour.
		/// </summary>
		public void DrawProjections( Graphics g, MEATPolygon poly, float h, float v )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			for (int i=0; i<sides.Length; i++)
			{
				MEATVector mv = sides[i];
				for (int j=0; j<poly.sides.Length; j++)
				{
					float min_x, min_y, max_x, max_y;
					poly.ProjectOntoNormalOf( mv, out min_x, out min_y, out max_x, out max_y );
					
					g.SetColor( poly.color );
					g.DrawCircle( Movie.Round( h + min_x ), Movie.Round( v + min_y ), 2 );
					g.DrawCircle( Movie.Round( h + max_x ), Movie.Round( v + max_y ), 2 );
				} // ENDOF FOREACH
			} // ENDOF FOREACH SIDE
		} // ENDOF METHOD DrawProjections
		
		/// <summary>
		/// Visual counterpart of the circle test: marks the circle's interval on each side normal,
		/// then the nearest-corner axis with both shapes' intervals on it. Like a real query it
		/// overwrites circle_axis, circle_ctr and min_overlap.
		/// </summary>
		public void DrawProjections( Graphics g, MEATCircle circle, float h, float v )
		{
			if( recal )
				CalculateScaleAndRotation();
			
			float min_x, min_y, max_x, max_y;
			float[] normalized;
			
			// DRAW PROJECTIONS ON SIDE NORMALS
			for (int i=0; i<sides.Length; i++)
			{
				MEATVector mv = sides[i];
				
				circle_ctr.MoveEndPoint( circle.CentreX, circle.CentreY );
				var pr_normal = circle_ctr.ProjectOntoNormalOf( mv );
				normalized = mv.LeftNormal;
				min_x = pr_normal[0] - normalized[0] * circle.RadiusScaled;
				min_y = pr_normal[1] - normalized[1] * circle.RadiusScaled;
				max_x = pr_normal[0] + normalized[0] * circle.RadiusScaled;
				max_y = pr_normal[1] + normalized[1] * circle.RadiusScaled;
				
				g.SetColor( circle.color );
				g.DrawCircle( Movie.Round( h + min_x ), Movie.Round( v + min_y ), 2 );
				g.DrawCircle( Movie.Round( h + max_x ), Movie.Round( v + max_y ), 2 );
			}
			
			min_overlap.overlap_squared = float.MaxValue;
			
			float vertex_min_dist = float.MaxValue;
			float[] min_vert = new float[] { float.MaxValue, float.MaxValue };
			
			// DRAW VERTEX TEST
			for( int i=0; i<corners.Length; i++ )
			{
				MEATVector v2 = corners[i];
				float dist = Math.Abs( v2.EndPoint[0]-circle.CentreX ) + Math.Abs( v2.EndPoint[1]-circle.CentreY );
				if( dist < vertex_min_dist )
				{
					vertex_min_dist = dist;
					min_vert[0] = v2.EndPoint[0];
					min_vert[1] = v2.EndPoint[1];
				} // ENDOF IF < MIN_DIST
			} // ENDOF FOREACH CORNER
			
			
			circle_axis.MoveOrigin( min_vert[0], min_vert[1] );
			circle_axis.MoveEndPoint( circle.CentreX, circle.CentreY );
			circle_ctr.MoveEndPoint( circle.CentreX, circle.CentreY );
			var pr = circle_ctr.ProjectOnto( circle_axis );
			normalized = circle_axis.Normalized;
			
			float p_min_x, p_min_y, p_max_x, p_max_y;
			min_x = pr[0] - normalized[0] * circle.RadiusScaled;
			min_y = pr[1] - normalized[1] * circle.RadiusScaled;
			max_x = pr[0] + normalized[0] * circle.RadiusScaled;
			max_y = pr[1] + normalized[1] * circle.RadiusScaled;
			ProjectOnto( circle_axis, out p_min_x, out p_min_y, out p_max_x, out p_max_y, false );
			
			g.SetColor( circle.color );
			circle_axis.Draw( g, 0, 0 );
			g.DrawCircle( Movie.Round( h + min_x ), Movie.Round( v + min_y ), 2 );
			g.DrawCircle( Movie.Round( h + max_x ), Movie.Round( v + max_y ), 2 );
			g.SetColor( color );
			g.DrawCircle( Movie.Round( h + p_min_x ), Movie.Round( v + p_min_y ), 2 );
			g.DrawCircle( Movie.Round( h + p_max_x ), Movie.Round( v + p_max_y ), 2 );
		} // ENDOF METHOD DrawProjections
	} // ENDOF CLASS MEATPolygon
} // ENDOF NAMESPACE
