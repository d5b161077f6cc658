/*
 * Represents a 2D segment as an origin point, an endpoint and the difference vector between them,
 * each stored as a two-element float array. Mutators keep the three arrays consistent and set
 * recal_ flags. Length, unit vector, normals, bounds and angle are computed lazily by their
 * getters and cached until a flag is set again. Angles are degrees measured clockwise from screen
 * up, with y growing downward. Vector, Origin, EndPoint and the cached getters return the internal
 * arrays themselves, while the arithmetic helpers return new two-element arrays.
 */
using System;
using System.Text;
using System.Runtime;
using System.Linq;

namespace com.alremex.meat {
  public class MEATVector {
    /// <summary>
    /// Start point of the segment; the mutators keep fp_endpoint equal to fp_origin plus fp_vector.
    /// </summary>
    private float[] fp_origin;
    private float[] fp_vector;
    private float[] fp_endpoint;
    private float[] fp_left_normal;
    private float[] fp_right_normal;
    private float[] fp_normalized;
    /// <summary>
    /// Cached axis-aligned box as [left x, top y, width, height], rebuilt by CalculateBounds.
    /// </summary>
    private float[] fp_bounds;
    private float fp_length;
    private float fp_angle;
    /// <summary>
    /// Dirty flags: each one tells its getter to recompute the matching cached value before
    /// returning it.
    /// </summary>
    private bool recal_normal;
    private bool recal_normalized;
    private bool recal_length;
    private bool recal_angle;
    private bool recal_bounds;
    /// <summary>
    /// Scratch buffers for Reflection, held as fields and reused on each call rather than
    /// allocated.
    /// </summary>
    private float[] proj_w = new float[2];
    private float[] proj_wn = new float[2];
    /// <summary>
    /// Shared instance pointing one unit along +x from (0,0).
    /// </summary>
    public static MEATVector Unit = new MEATVector(1,0);
    public const double RADIANS_TO_DEGREES = 180.0 / Math.PI;
    public const double DEGREES_TO_RADIANS = Math.PI / 180.0;
    

    public MEATVector() : this(0,0,0,0) { }

    public MEATVector(float x, float y) : this(0,0,x,y) { }

    /// <summary>
    /// All caches start dirty, so each derived value is computed on its first read.
    /// </summary>
    public MEATVector(float x1, float y1, float x2, float y2) {
      fp_origin = new float[]{x1,y1};
      fp_endpoint = new float[]{x2,y2};
      fp_vector = new float[]{x2-x1,y2-y1};
      fp_left_normal = new float[2];
      fp_right_normal = new float[2];
      fp_normalized = new float[2];
      fp_bounds = new float[4];
      recal_normal = true;
      recal_normalized = true;
      recal_length = true;
      recal_bounds = true;
      recal_angle = true;
    }

    public static float ToRadians(float fp_deg) {
        return (float) (((double)fp_deg) * DEGREES_TO_RADIANS);
    }

    public static float ToDegrees(float fp_r) {
        return (float)(((double)fp_r) * RADIANS_TO_DEGREES);
    }

    //Angle intensive: use with caution
    public static float FindAngle(float ox, float oy, float dx, float dy)
    {
      // Example: from (0,0) to screen point (1,-1) gives Cartesian (1,1) and atan(1) = 45 degrees;
      // 0 is up, 90 right, 180 down and 270 left.
      dx = dx - ox;
      dy = dy - oy;
      dy = 0-dy; //Convert to Cartesian
      // Dividing by a zero dy is avoided by answering horizontal cases directly; a zero-length
      // input also lands here and returns 270.
      if(dy == 0.0f) return dx > 0.0f ? 90 : 270;
      double a = Math.Atan(dx/dy);
      // atan only covers -90..90 degrees, so downward directions are shifted by 180.
      if(dy < 0.0f) a += Math.PI;
      float fp_deg = ToDegrees((float)a);
      // Wraps negative results into 0..360, e.g. -45 becomes 315.
      if(fp_deg < 0.0f) fp_deg += 360.0f;
      return fp_deg;
    }

    //Allows us to change the vector without creating a new object
    public void SetVector(float x, float y) {
      // Keeps the origin and places the endpoint at origin plus (x, y).
      SetVector(fp_origin[0],fp_origin[1],fp_origin[0]+x,fp_origin[1]+y);
    }

    //Allows us to change the vector without creating a new object
    public void SetVector(float x1, float y1, float x2, float y2) {
      fp_origin[0] = x1;
      fp_origin[1] = y1;
      fp_endpoint[0] = x2;
      fp_endpoint[1] = y2;
      fp_vector[0] = (x2-x1);
      fp_vector[1] = (y2-y1);
      // A component change can alter every derived value, so all caches are marked dirty.
      recal_normal = true;
      recal_normalized = true;
      recal_length = true;
      recal_bounds = true;
      recal_angle = true;
    }

    public float Length {
      get {
        if(recal_length) CalculateLength();
        return fp_length;
      }
      set {
        // Skips work only when the cached length is valid and already equal.
        if(fp_length == value && !recal_length) return;
        if(recal_normalized) CalculateNormalized();
        fp_normalized = this.Normalized;
        // Rescales along the unit direction from the same origin, e.g. (3,4) set to 10 becomes
        // (6,8); a zero vector stays zero because its normalized form is (0,0).
        SetVector(fp_normalized[0]*value,fp_normalized[1]*value);
        fp_length = value;
        recal_length = false;
      }
    }
    
    public void SetEndPoint(float fp_x, float fp_y) {
      // Translates the segment so it ends at (fp_x, fp_y), keeping direction and length.
      SetOrigin(fp_x-fp_vector[0], fp_y-fp_vector[1]);
    }
    
    public void MoveEndPoint(float fp_x, float fp_y) {
      // Keeps the origin fixed and changes the vector so the endpoint lands at (fp_x, fp_y).
      SetVector(fp_x-fp_origin[0], fp_y-fp_origin[1]);
    }

    public void SetOrigin(float fp_x, float fp_y) {
      fp_origin[0] = fp_x;
      fp_origin[1] = fp_y;
      fp_endpoint[0] = fp_origin[0]+fp_vector[0];
      fp_endpoint[1] = fp_origin[1]+fp_vector[1];
      // Translation changes no length, direction or normal, so only bounds are marked dirty.
      recal_bounds = true;
    }
    
    public void MoveOrigin(float fp_x, float fp_y) {
      // The endpoint is saved first because SetOrigin recomputes it from the old vector; the
      // result keeps the old endpoint and moves only the start.
      float endpoint_x = fp_endpoint[0];
      float endpoint_y = fp_endpoint[1];
      SetOrigin(fp_x, fp_y);
      SetVector(endpoint_x-fp_x, endpoint_y-fp_y);
    }

    public void Scale(float fp_scale) {
      // Scales both points about (0,0), not about the segment's own origin: (1,1)-(2,1) scaled by
      // 2 becomes (2,2)-(4,2).
      fp_origin[0] *= fp_scale;
      fp_origin[1] *= fp_scale;
      fp_endpoint[0] *= fp_scale;
      fp_endpoint[1] *= fp_scale;
      fp_vector[0] = fp_endpoint[0]-fp_origin[0];
      fp_vector[1] = fp_endpoint[1]-fp_origin[1];
      recal_length = true;
      recal_bounds = true;
      recal_normal = true;
      recal_normalized = true;
      recal_angle = true;
    }

    //Angle intensive use with caution
    public void Rotate(float fp_deg)
    {
      if(fp_deg == 0.0f) return; //don't bother
      float fp_rad = ToRadians(fp_deg);
      float fp_sin = (float)Math.Sin((double)fp_rad);
      float fp_cos = (float)Math.Cos((double)fp_rad);
      this.Rotate(fp_sin,fp_cos);
    }
    
    //More efficient if you already have the sin and cos
    public void Rotate(float fp_sin, float fp_cos)
    {
      //first calculate origin
      float fp_result_x = (fp_cos*fp_origin[0]-fp_sin*fp_origin[1]);
      // Both points turn about (0,0), so a segment away from the world origin also changes
      // position.
      float fp_result_y = (fp_sin*fp_origin[0]+fp_cos*fp_origin[1]);
      fp_origin[0] = fp_result_x;
      fp_origin[1] = fp_result_y;
      //then endpoint
      fp_result_x = (fp_cos*fp_endpoint[0]-fp_sin*fp_endpoint[1]);
      fp_result_y = (fp_sin*fp_endpoint[0]+fp_cos*fp_endpoint[1]);
      fp_endpoint[0] = fp_result_x;
      fp_endpoint[1] = fp_result_y;
      //vector is just the difference between endpoint and origin
      fp_vector[0] = fp_endpoint[0]-fp_origin[0];
      fp_vector[1] = fp_endpoint[1]-fp_origin[1];
      //Mark flags so that things get recalculated as necessary
      recal_bounds = true;
      recal_normal = true;
      recal_normalized = true;
    }

    public float DotProduct(MEATVector v) {
      // Uses v's raw components, so the result scales with both lengths.
      return this.DotProduct(v.fp_vector);
    }

    public float DotProduct(float[] v) {
      return fp_vector[0]*v[0]+fp_vector[1]*v[1];
    }

    public float DotProduct(float vx, float vy) {
      return fp_vector[0]*vx+fp_vector[1]*vy;
    }

    public static float DotProduct(float[] v1, float[] v2) {
      return v1[0]*v2[0]+v1[1]*v2[1];
    }

    public float[] ProjectOnto(MEATVector v) {
      float fp_length = this.Length;
      float[] fp_proj = new float[2];
      if(fp_length == 0.0f) return fp_proj; //return the null vector if this vector is the null vector
      float[] vn = v.Normalized; //slight optimization: re-use normalized length
      // With vn of unit length, w is this vector's signed length along v; e.g. (3,4) onto (1,0)
      // gives w = 3 and projection (3,0).
      float fp_w = this.DotProduct(vn);
      fp_proj[0] = fp_w*vn[0];
      fp_proj[1] = fp_w*vn[1];
      return fp_proj;
    }

    public float[] ProjectOntoNormalOf(MEATVector v) {
      float fp_length = this.Length;
      float[] fp_proj = new float[2];
      if(fp_length == 0.0f) return fp_proj; //return the null vector if this vector is the null vector
      // Projecting on the unit left normal yields the part of this vector perpendicular to v, e.g.
      // (3,4) against (1,0) gives (0,4).
      float[] vn = v.LeftNormal; //slight optimization: re-use normalized length
      float fp_w = this.DotProduct(vn);
      fp_proj[0] = fp_w*vn[0];
      fp_proj[1] = fp_w*vn[1];
      return fp_proj;
    }
    
    //If you have the normal of a vector, this is slightly faster
    public float[] ProjectOnto(float[] v_n) {
      float fp_length = this.Length;
      float[] fp_proj = new float[2];
      if(fp_length == 0.0f) return fp_proj; //return the null vector if this vector is the null vector
      // v_n must already be unit length; otherwise the projection is scaled by its squared length.
      float fp_w = this.DotProduct(v_n);
      fp_proj[0] = fp_w*v_n[0];
      fp_proj[1] = fp_w*v_n[1];
      return fp_proj;
    }

    public float[] CrossProduct(float fp_n) {
      // Multiplies each component by the scalar fp_n into a new array; this vector is unchanged.
      return new float[2]{fp_vector[0]*fp_n,fp_vector[1]*fp_n};
    }

    /// <summary>
    /// Add, Subtract and Inverted combine vector components only, ignore origins and return new
    /// arrays.
    /// </summary>
    public float[] Add(MEATVector v) {
      return new float[2]{fp_vector[0]+v.fp_vector[0],
                          fp_vector[1]+v.fp_vector[1]};
    }
    
    public float[] Subtract(MEATVector v) {
      return new float[2]{fp_vector[0]-v.fp_vector[0],
                          fp_vector[1]-v.fp_vector[1]};
    }

    public float[] Inverted {
      get{return new float[2]{-fp_vector[0],-fp_vector[1]};}
    }

    public float[] Normalized {
      get {
        if(recal_normalized) CalculateNormalized();
        return fp_normalized;
      }
    }

    //Change in place
    public void Invert() {
      SetVector(-fp_vector[0],-fp_vector[1]);
      recal_normal = true;
      recal_normalized = true;
    }

    /// <summary>
    /// A zero vector stays (0,0), since CalculateNormalized yields zeros for it.
    /// </summary>
    public void Normalize() {
      if(recal_normalized) CalculateNormalized();
      SetVector(fp_normalized[0],fp_normalized[1]);
      fp_length = 1.0f;
    }

    //Allow to set vector
    public float[] Vector {
      get {return fp_vector;}
      // The setter goes through SetVector, so the endpoint and caches are updated.
      set {SetVector(value[0],value[1]);}
    }

    //Allow to set origin
    public float[] Origin {
      get {return fp_origin;}
      set {SetOrigin(value[0],value[1]); }
    }

    //Allow to set endpoint
    public float[] EndPoint {
      get {return fp_endpoint;}
      set {SetEndPoint(value[0],value[1]);}
    }

    public float[] LeftNormal {
      get {
        // Both normals are computed together from the unit vector, so either getter refreshes
        // both.
        if(recal_normal) CalculateNormal();
        return fp_left_normal;
      }
    }

    public float[] RightNormal {
      get {
        if(recal_normal) CalculateNormal();
        return fp_right_normal;
      }
    }

    public float[] Bounds {
      get {
        if(recal_bounds) CalculateBounds();
        return fp_bounds;
      }
    }

    public float Angle {
      get{
        // Recomputed from the stored points with FindAngle when flagged.
        if(recal_angle) fp_angle = FindAngle(fp_origin[0],fp_origin[1],fp_endpoint[0],fp_endpoint[1]);
        return fp_angle;
      }
      set{
        fp_angle = value; //Doesn't have to be between 0 and 360
        //after we set the angle, we pretty much need to set the vector
        float fp_x = (float)Math.Sin(ToRadians(fp_angle%360.0f));
        fp_x *= this.Length;
        float fp_y = (float)Math.Sin(ToRadians((fp_angle-90.0f)%360.0f));
        fp_y *= this.Length;
        SetVector(fp_x,fp_y);
        // SetVector just marked the angle dirty; clearing the flag keeps the assigned value
        // instead of a recomputed one.
        recal_angle = false;
      }
    }

    public override string ToString()
    {
        StringBuilder buffer = new StringBuilder();
        buffer.Append("\n");
        buffer.Append("Origin\t[" + fp_origin[0] + ", " + fp_origin[1] + "]\n");
        buffer.Append("Vector\t[" + fp_vector[0] + ", " + fp_vector[1] + "]\n");
        buffer.Append("Endpoint\t[" + fp_endpoint[0] + ", " + fp_endpoint[1] + "]");
        buffer.Append("Length\t" + this.Length);
        return buffer.ToString();
    }

    private void CalculateLength() {
      // The zero-vector shortcut skips the square root.
      if(fp_vector[0] == 0.0f && fp_vector[1] == 0.0f) {
        fp_length = 0.0f;
        recal_length = false;
        return;
      }
      this.fp_length = (float) Math.Sqrt((double) (fp_vector[0]*fp_vector[0]+fp_vector[1]*fp_vector[1]));
      recal_length = false;
    }

    private void CalculateNormalized() {
      float fp_len = this.Length;
      // A zero vector gives (0,0) and leaves recal_normalized set, so it is recomputed on the next
      // read.
      if(fp_len == 0.0f) {
        fp_normalized[0] = 0.0f;
        fp_normalized[1] = 0.0f;
        return;
      }
      fp_normalized[0] = fp_vector[0]/fp_len;
      fp_normalized[1] = fp_vector[1]/fp_len;
      recal_normalized = false;
    }

    private void CalculateNormal() {
      float[] v_n = this.Normalized;
      // For unit vector (1,0) this gives left (0,1) and right (0,-1); a zero vector gives zero
      // normals.
      fp_left_normal[0] = -v_n[1]; //By standard convention this would be the left normal
      fp_left_normal[1] = v_n[0];
      fp_right_normal[0] = v_n[1];
      fp_right_normal[1] = -v_n[0];
      recal_normal = false;
    }

    private void CalculateBounds() {
      // The top-left corner takes the smaller coordinate on each axis, since the vector may point
      // in any direction.
      fp_bounds[0] = fp_origin[0] < fp_endpoint[0] ? (fp_origin[0]) : (fp_endpoint[0]); //the x and y of ultimately the top left corner
      fp_bounds[1] = fp_origin[1] < fp_endpoint[1] ? (fp_origin[1]) : (fp_endpoint[1]); //the x and y of ultimately the top left corner
      fp_bounds[2] = Math.Abs(fp_vector[0]);              //the width
      fp_bounds[3] = Math.Abs(fp_vector[1]);              //the height
      recal_bounds = false;
    }

    //Note: right handed coordinate system, up is negative
    public float Intersection(float[] fp_intersection, MEATVector v, float fp_time) {
      float fp_vector_x,fp_vector_y;
      // fp_time below 1 shortens this segment to that fraction; 1 or more uses it whole, and v is
      // always used whole.
      if(fp_time < 1.0f) {
        fp_vector_x = fp_vector[0]*fp_time;
        fp_vector_y = fp_vector[1]*fp_time;
      } else {
        fp_vector_x = fp_vector[0];
        fp_vector_y = fp_vector[1];
      }
      float fp_vector_x2 = v.fp_vector[0];
      float fp_vector_y2 = v.fp_vector[1];
      // Solves origin + t*a = v.origin + s*b by Cramer's rule, where a is this vector and b is
      // v's; the denominator is the 2D cross product of a and b.
      float fp_cramer_denom = -fp_vector_x2*fp_vector_y+fp_vector_x*fp_vector_y2;
      if(fp_cramer_denom == 0) return -1; //Parallel Early Termination
      // numer1 is s along v and numer2 is t along this vector, both as fractions of the segment
      // lengths.
      float fp_cramer_numer1 = (-fp_vector_y*(fp_origin[0]-v.fp_origin[0])+fp_vector_x*(fp_origin[1]-v.fp_origin[1]))/fp_cramer_denom;
      float fp_cramer_numer2 = (fp_vector_x2*(fp_origin[1]-v.fp_origin[1])-fp_vector_y2*(fp_origin[0]-v.fp_origin[0]))/fp_cramer_denom;
      //In Bounds Early Termination
      if(fp_cramer_numer2 >= 0 && fp_cramer_numer2 <= 1 && fp_cramer_numer1 >= 0 && fp_cramer_numer1 <= 1) {
        fp_intersection[0] = fp_origin[0]+fp_cramer_numer2*fp_vector_x;
        fp_intersection[1] = fp_origin[1]+fp_cramer_numer2*fp_vector_y;
        return fp_cramer_numer2;
      }
      //Out of Bounds
      return -1;
    }

    //Reflection of this vector over v, put result in fp_result
    public void Reflection(float[] fp_result, MEATVector v)
    {
      // Keeps the component along v and negates the component along v's normal, mirroring this
      // vector across v's line; e.g. (1,1) over (1,0) gives (1,-1).
      float[] wnv = v.LeftNormal;
      float[] wn = v.Normalized;
      float w = this.DotProduct(wn);
      proj_w[0] = w*wn[0];
      proj_w[1] = w*wn[1];
      w = this.DotProduct(wnv);
      proj_wn[0] = w*wnv[0];
      proj_wn[1] = w*wnv[1];
      proj_wn[0] *= -1.0f;
      proj_wn[1] *= -1.0f;
      fp_result[0] = proj_w[0]+proj_wn[0];
      fp_result[1] = proj_w[1]+proj_wn[1];
    }

    //Reverse the vector
    public void reverse(bool h, bool v) {
      // Flipping signs keeps the length, so the length flag is restored after SetVector marks it
      // dirty; with both flags false the vector is unchanged.
      bool b_recal_length = this.recal_length;
      if(h && v) this.SetVector(-fp_vector[0],-fp_vector[1]);
      else if(h) this.SetVector(-fp_vector[0],fp_vector[1]);
      else if(v) this.SetVector(fp_vector[0],-fp_vector[1]);
      this.recal_length = b_recal_length;
    }

    //Only Use for Debugging
    public void Draw(Graphics g, float h, float v) {
      // Offsets both points by (h, v) and rounds them to ints with Movie.Round before drawing.
      g.DrawLine((int)Movie.Round(fp_origin[0]+h),(int)Movie.Round(fp_origin[1]+v),(int)Movie.Round(fp_endpoint[0]+h),(int)Movie.Round(fp_endpoint[1]+v));
    }

    public float this[int key] {
      get{
        // Index 0 is x and 1 is y; any other index throws.
        if(key >= 0 && key < 2) {
          return fp_vector[key];
        }
        throw new Exception("Illegal Index "+key+" in vector.");
      }
      set {
        // Writes go through SetVector so the endpoint and caches stay in step.
        if(key == 0) this.SetVector(value,fp_vector[1]);
        else if(key == 1) this.SetVector(fp_vector[0],value);
        else throw new Exception("Illegal Index "+key+" in vector.");
      }
    }
  }
}
