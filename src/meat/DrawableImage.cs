/*
 * Wraps an image as a drawable rectangle centred on its origin, optionally limited to a clip
 * region. Drawing uses the whole image or the clipped region, and offset() either moves the
 * rectangle or, when clipped, builds up a shift applied at draw time.
 */
using System.Drawing;


using com.alremex;

namespace com.alremex.meat {
	public class DrawableImage : DrawableRect {

		public static bool USE_DRAWREGION = true;
		public bool debug = false;

		private bool clipped = false;
		internal float x_shift = 0;
		internal float y_shift = 0;
		
		private Image image_source = null;
		private MEATRectangle rect_src = new MEATRectangle();
		
		private float ux;
		private float uy;
		private float uw;
		private float uh;

		// DrawableImage requires an image reference, since it is drawn directly from here.
		public DrawableImage(Image i) : this(i, null) {}
		
		/// <summary>
		/// The rectangle is centred on the origin, so a 64x32 image gives (-32, -16, 64, 32).
		/// </summary>
		public DrawableImage(Image i, MEATRectangle clip) : base(0 - i.Width / 2, 0 - i.Height / 2, i.Width, i.Height) {
			
			this.image_source = i as Image;
			this.initClip(clip);
		}
		
		/// <summary>
		/// With a clip, the rectangle is resized to the clip and recentred, and the clip's position
		/// and size are divided by the image dimensions. Without one, those four values stay zero.
		/// </summary>
		private void initClip(MEATRectangle clip) {
			
			if (clip != null) {
				this.rect_src.CopyFrom(clip);
				this.setRect(0 - clip.HalfWidth, 0 - clip.HalfHeight, clip.Width, clip.Height);
				this.clipped = true;
				
				this.ux = clip.X / image_source.Width;
				this.uy = clip.Y / image_source.Height;
				this.uw = clip.Width / image_source.Width;
				this.uh = clip.Height / image_source.Height;

			} else {
				this.clipped = false;
			}
		}
		
		/// <summary>
		/// Always returns true.
		/// </summary>
		public sealed override bool draw(Graphics g, float loch, float locv) {
			
			Image image = image_source;
			
			if (!clipped) {
				g.DrawImage (image, loch, locv, 3);
				
			} else {
				// its been clipped
				g.DrawRegion (image, rect_src, 0, loch + x_shift, locv + y_shift, 3);
			}
			return true;
		}

		/// <summary>
		/// When clipped, offset(5, -2) adds 5 and -2 to the draw shift and leaves the rectangle,
		/// and therefore HOffset and VOffset, unchanged.
		/// </summary>
		public override void offset(int x, int y) {
			if (clipped) {
				x_shift += x;
				y_shift += y;
				
			} else {
				rect[0] += x;
				rect[1] += y;
			}
		}
		
		public virtual float HOffset {
			get {
				return rect[0];
			}
			set {
				rect[0] = value;
			}
		}
		public virtual float VOffset {
			get {
				return rect[1];
			}
			set {
				rect[1] = value;
			}
		}
		
		public virtual Image Image {
			get {
				return this.image_source;
			}
		}
		
		public MEATRectangle RectSrc {
			get {
				return this.rect_src;
			}
		}
		
        /// <summary>
        /// Returns the values stored by initClip, which are zeros when there is no clip.
        /// </summary>
        public void HLSLClip(out float ux, out float uy, out float uw, out float uh) {
            ux = this.ux;
            uy = this.uy;
            uw = this.uw;
            uh = this.uh;
        }
	}
}
