using System;

namespace com.alremex.meat
{

    /// <summary>Methods to be implemented by sub-class; graphing tool</summary>
    /// <seealso cref="Graphic"/>
    public abstract class Graphics
    {


        /// <summary>
        /// Each anchor flag is a distinct bit, so a combination such as TOP | LEFT (20) stays
        /// distinguishable. These values are separate from the LEFT/RIGHT/CENTERED constants in
        /// DrawableText.
        /// </summary>
        public const int HCENTER = 1;
        public const int VCENTER = 2;
        public const int LEFT = 4;
        public const int RIGHT = 8;
        public const int TOP = 16;
        public const int BOTTOM = 32;

        /// <summary>
        /// Callers here set the colour first and then call Clear to fill a whole image, for example
        /// with MEATColor.Transparent for an empty background.
        /// </summary>
        public abstract void Clear();
        /// <summary>
        /// Drawing into an image is bracketed by BeginRendering and EndRendering, as
        /// DrawableGraphicalText.ToImage does.
        /// </summary>
        public abstract void BeginRendering();
        public abstract void EndRendering();


        // Clipping//

        /// <summary>Sets the current clip to the rectangle specified by the given coordinates. Rendering operations have no effect outside of the clipping area.</summary>
        /// <param name="x">The x coordinate of the new clip rectangle.</param>
        /// <param name="y">The y coordinate of the new clip rectangle.</param>
        /// <param name="width">The width of the new clip rectangle.</param>
        /// <param name="height">The height of the new clip rectangle.</param>
        public abstract void SetClip(int x, int y, int width, int height);

        /// <summary>Intersects the current clip with the specified rectangle. The resulting clipping area is the intersection of the current clipping area and the specified rectangle. This method can only be used to make the current clip smaller. To set the current clip larger, use any of the setClip methods. Rendering operations have no effect outside of the clipping area.</summary>
        /// <param name="x">The x coordinate of the rectangle to intersect the clip with.</param>
        /// <param name="y">The y coordinate of the rectangle to intersect the clip with.</param>
        /// <param name="width">The width of the rectangle to intersect the clip with.</param>
        /// <param name="height">The height of the rectangle to intersect the clip with.</param>
        public abstract void ClipRect(int x, int y, int width, int height);

        /// <summary>Gets the current X offset of the clip rectangle, relative to the coordinate system's origin of this graphics context. This method disregards any translation made through Graphics.translate(int, int) or Graphics.translate(int, int). Coordinates in this device context are relative to the top-left corner of a device component, such as (but not limited to): a display, printer, or image stored in memory.</summary>
        /// <returns>The x offset of the rectangle representing the current clipping area.</returns>
        public abstract int ClipX { get; }

        /// <summary>Gets the current Y offset of the clip rectangle, relative to the coordinate system's origin of this graphics context. This method disregards any translation made through Graphics.translate(int, int) or Graphics.translate(int, int). Coordinates in this device context are relative to the top-left corner of a device component, such as (but not limited to): a display, printer, or image stored in memory.</summary>
        /// <returns>The y offset of the rectangle representing the current clipping area.</returns>
        public abstract int ClipY { get; }


        /// <summary>Gets the current width of the clip rectangle.</summary>
        /// <returns>The width of the rectangle representing the current clipping area.</returns>
        public abstract int ClipWidth { get; }

        /// <summary>Gets the current height of the clip rectangle.</summary>
        /// <returns>The height of the rectangle representing the current clipping area.</returns>
        public abstract int ClipHeight { get; }


        /// <summary>Sets the graphics context's current color to the specified color. All subsequent graphics operations will use this specified color.</summary>
        public void SetColor(MEATColor c)
        {
            // A non-virtual alias for the Color setter. Implementations override Color, and both
            // routes end there.
            Color = c;
        }
        /// <summary>
        /// DrawableRect passes its own MEATColor and restores its channels in place right after
        /// drawing. Only the channel values at the time of each drawing call should be relied on.
        /// </summary>
        public abstract MEATColor Color { get; set; }



        /// <summary>Draws the outline of the specified rectangle. The left and right edges of the rectangle are at x and x + width. The top and bottom edges are at y and y + height. The rectangle is drawn using the graphics context's current color.</summary>
        /// <param name="x">The x coordinate of the rectangle to be drawn.</param>
        /// <param name="y">The y coordinate of the rectangle to be drawn.</param>
        /// <param name="width">The width of the rectangle to be drawn.</param>
        /// <param name="height">The height of the rectangle to be drawn.</param>
        public abstract void DrawRect(int x, int y, int width, int height);

        /// <summary>Fills the specified rectangle. The left and right edges of the rectangle are at x and x + width - 1. The top and bottom edges are at y and y + height - 1. The resulting rectangle covers an area width pixels wide by height pixels tall. The rectangle is filled using the graphics context's current color.</summary>
        /// <param name="x">The x coordinate of the rectangle to be filled.</param>
        /// <param name="y">The y coordinate of the rectangle to be filled.</param>
        /// <param name="width">The width of the rectangle to be filled.</param>
        /// <param name="height">The height of the rectangle to be filled.</param>
        public abstract void FillRect(int x, int y, int width, int height);


        /// <summary>Draws a line between the coordinates (x1,y1) and (x2,y2) in this graphics context's coordinate system. Line is drawn using the graphics context's current color.</summary>
        /// <param name="x1">the x coordinate of the first point</param>
        /// <param name="y1">the y coordinate of the first point</param>
        /// <param name="x2">the x coordinate of the second point</param>
        /// <param name="y2">the y coordinate of the second point</param>
        public abstract void DrawLine(int x1, int y1, int x2, int y2);


        /// <summary> Draws the outline of a circle centered at the point (x, y). The circle is drawn using the GraphicsContext's current color. Attempting to draw a circle whose radius is less than 0 does nothing.</summary>
        public abstract void DrawCircle(int x, int y, int radius);


        /// <summary>Draws as much of the specified image as is currently available, anchored at the image's upper-left corner to this graphics context's coordinate space. Transformations in effect in this context are applied to the image before it is drawn</summary>
        /// <param name="img">specifies the image to be drawn.</param>
        /// <param name="x">the x-coordinate of the anchor point.</param>
        /// <param name="y">the y-coordinate of the anchor point.</param>
        /// <param name="anchor">a point that controls how the image is anchored to the location (x,y)</param>
        public abstract void DrawImage(Image img, float x, float y, int anchor);


        /// <summary> Draws a region of the specified image (Region defined by rect_src) at the definition specified by x_dest, y_dest and anchor.</summary>
        /// <param name="img">the source image</param>
        /// <param name="rect_src">the source rectangle on the source image</param>
        /// <param name="transform">transforms to regions</param>
        /// <param name="x_dest">the x value to draw the new img</param>
        /// <param name="y_dest">the y value to draw the new img</param>
        /// <param name="anchor">the anchored value in reference to x_dest and y_dest</param>
        public abstract void DrawRegion(Image img, MEATRectangle rect_src, int transform, float x_dest, float y_dest, int anchor);

        /// <summary>
        ///* Draws the specified image by using the source rectangle (Described by rect_src_x, rect_src_y, rect_src_width, and rect_src_height) and putting it on the rectangle (defined by rect_dest_x, rect_dest_y, rect_dest_width, rect_dest_height).
        ///* Most renderers do not allow you to stretch an image, however, so the dest_x, dest_y, dest_width, and dest_height cannot ask for an image stretching to occur. image
        /// </summary>
        /// <param name="img"></param>
        /// <param name="rect_src_x"></param>
        /// <param name="rect_src_y"></param>
        /// <param name="rect_src_width"></param>
        /// <param name="rect_src_height"></param>
        /// <param name="rect_dest_x"></param>
        /// <param name="rect_dest_y"></param>
        /// <param name="rect_dest_width"></param>
        /// <param name="rect_dest_height"></param>
        public abstract void DrawImage(Image img, int rect_src_x, int rect_src_y, int rect_src_width, int rect_src_height, int rect_dest_x, int rect_dest_y, int rect_dest_width, int rect_dest_height);


        /// <summary>Gets the native reference for this Graphics.  Is not required to be overridable.</summary>
        /// <returns>The native Graphics on the platform for this environment.</returns>
        public abstract object Peer { get; }



        /// <summary>Sets the opacity.
        /// Used to make color bleed through what has already been drawn.
        /// </summary>
        /// <param name="opacity">The level of opacity.
        /// 0.0f - completely opaque, 1.0f - fully transparent</param>
        public abstract float Opacity { get; set; }


        /// <summary>Sets the rotation of all object drawn. Object drawn are rotated around the "anchor" by the specified number of degrees.</summary>
        /// <param name="ang_radians">angle the object should be rotated; in RADIANS.</param>
        public abstract float Rotation { get; set; }


        /// <summary>Sets the scale of all objeceted drawn. Objects drawn are scaled around the specified "anchor".</summary>
        /// <param name="x_scale">horizontal factor of scaling to be applied</param>
        public abstract float ScaleX { get; set; }


        /// <summary>Sets the scale of all objeceted drawn. Objects drawn are scaled around the specified "anchor".</summary>
        /// <param name="y_scale">vertical factor of scaling to be applied</param>
        public abstract float ScaleY { get; set; }


        /// <summary>Sets the transformation for rendering to this render target, flipping, mirroring and rotations are specified in the "pixel" domain. This transformations are applied on top of the object itself.</summary>
        public abstract GraphicTransformations Transformation { get; set; }


        /// <summary>Sets the color tint - Tint colors are MULTIPLIED on top of all drawn objects. Set a Tint of otherwise.</summary>
        public abstract MEATColor Tint { get; set; }


        /// <summary>Sets whether power-of-2 blending is to be performed when drawing objects.</summary>
        public abstract bool TextureFiltering { get; set; }

    }

}
