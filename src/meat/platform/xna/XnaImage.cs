using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace com.alremex.meat.platform.xna
{
	/// <summary>
	/// MEAT XNA Image. Wraps the Texture2D object. 
	/// Can be a pure texture, because it has an XNA-side drawing implementation.
	/// </summary>
	public class XnaImage : Image, IDisposable
	{
		// Offscreen images should not, in themselves, be collected.
		// There should be some other game object that would be collected.
		// In the interest on memory, a single Image should be reused that takes
		// care of cleanup if possible on every resize event to minimize
		// garbage collection.
		private static bool collect_garbage = false;
		/// <summary>
		/// Weak references, so being tracked here does not keep an image alive.
		/// </summary>
		private static List<WeakReference>			offscreen_images = new List<WeakReference>();
		private static List<WeakReference> 			content_images = new List<WeakReference>();
		private static List<WeakReference> 			garbage = new List<WeakReference>();
		
		/// <summary> 
		/// The underlying Texture2D object for XNA.
		/// </summary>
		public Texture2D 	texture;
		public Graphics		graphics;
		public uint[] data;
		private bool is_disposed = false;
		private int width;
		private int height;
		private string path;

		// Recreate images when the platform reinitializes the GraphicsDevice.
		public static void RecreateImages()
		{
			// Every cache routine below returns at once unless CACHE_IMAGES is set.
			if (!XnaPlatform.CACHE_IMAGES) return;
		}

		public static void CollectGarbage()
		{
			if (!XnaPlatform.CACHE_IMAGES) return;
			CollectGarbage(offscreen_images);
			CollectGarbage(content_images);
			collect_garbage = false;
		}
		
		public static void FlushContentImages()
		{
			if (!XnaPlatform.CACHE_IMAGES) return;
			// New lists are assigned rather than cleared, so a holder of the old list keeps its
			// entries.
			content_images = new List<WeakReference>();			
			garbage = new List<WeakReference>();
		}
		
		public static void InitContentImages()
		{
			if (!XnaPlatform.CACHE_IMAGES) return;
			content_images = new List<WeakReference>();			
		}	

		// Use this to add images that are loaded from a content assets file.
		internal static void AddToContentImages (XnaImage image)
		{
			if (!XnaPlatform.CACHE_IMAGES) return;	

		}
		
		public static void RecreateContentImages () 
		{

		}
		
		// XNA-specific method, useful for recreating images.
		public static void FlushOffscreenImages()
		{
			if (!XnaPlatform.CACHE_IMAGES) return;	
			offscreen_images = new List<WeakReference>();			
			garbage = new List<WeakReference>();
		}
		
		public static void InitOffscreenImages()
		{
			if (!XnaPlatform.CACHE_IMAGES) return;	
			offscreen_images = new List<WeakReference>();			
		}		
		
		// Use this to add the images that are created on, because those are the "offscreen" images to us.
		internal static void AddToOffscreenImages (XnaImage image)
		{
			if (!XnaPlatform.CACHE_IMAGES) return;	
		}
		
		private static void CollectGarbage (List<WeakReference> list) 
		{			
			if (!XnaPlatform.CACHE_IMAGES) return;
		}
		
		public static void CacheOffscreenImages()
		{
			if (!XnaPlatform.CACHE_IMAGES) return;	
		}
		
		public static void RecreateOffscreenImages ()
		{			
			if (!XnaPlatform.CACHE_IMAGES) return;	
		}
		
		public void Dispose() {
			Dispose(true);
		}
		
		protected virtual void Dispose(bool disposing) {
			if (!is_disposed) {
				if (disposing) {
					// After an explicit Dispose the finalizer is suppressed, so cleanup is not run
					// a second time.
					GC.SuppressFinalize(this);
				}
			    // Cleanup stuff if applicable
			    data = null;
				// Only the references are dropped. The Texture2D itself is not disposed here and
				// stays alive until its owner frees it.
				graphics = null;
				texture = null;
				path = null;
			}
			is_disposed = true;
			// Flags that tracked entries may now be dead, for the next CollectGarbage sweep.
			collect_garbage = true;
		}
		
		~XnaImage() {
			Dispose(false);
		}
		
		/// <summary>
		/// Extension of the Image class for MEAT Multi-Platform.
		/// Stores the pointer to the underlying platform-type that can make drawing calls.
		/// </summary>
		public XnaImage(Texture2D t, string p)
		{
			texture = t;
			// The size is cached, so Width/Height still work after Dispose. getWidth/getHeight
			// read the texture and will throw once it is null.
			width = t.Width;
			height = t.Height;
			path = p;
			AddToContentImages(this);
		}

		/// <summary>
		/// Extension of the Image class for MEAT Multi-Platform.
		/// Stores the pointer to the underlying platform-type that can make drawing calls.
		/// </summary>
		public XnaImage(Texture2D t)
		{
			texture = t;
			// Only render targets count as off-screen images.
			if (texture is RenderTarget2D) {
				AddToOffscreenImages(this);
			}
			width = t.Width;
			height = t.Height;
		}

		/// <summary>
		/// Retrieves the XNA Peer Object _texture_.
		/// </summary>
		/// <returns>The Texture2D _texture_ object.</returns>
		public Texture2D getPeer()
		{
			return texture;
		}

		/// <summary>
		/// Ensure backward compatibility with previous XNA image calls.
		/// </summary>
		/// <returns>The width of the image's _texture_ peer.</returns>
		public int getWidth()
		{
			return texture.Width;
		}

		/// <summary>
		/// Ensure backward compatibility with previous XNA image calls.
		/// </summary>
		/// <returns>The height of the image's _texture_ peer.</returns>
		public int getHeight()
		{
			return texture.Height;
		}
		
		public virtual int Width { get { return width; } }
		public virtual int Height { get { return height; } }		
		
		/// <summary>
		/// MEAT-Specific method. Grabs the graphics of the peer occurring without "getGraphics()"
		/// which is new to XNA MEAT. This allows offscreen buffers to have their own graphics device.
		/// </summary>
		public Graphics Graphics
		{
			get 
			{ 				
				// Created lazily and only for render targets; a plain texture returns null here.
				// This requires the current platform to be an XnaPlatform.
				if (texture is RenderTarget2D && graphics == null) {
					RenderTarget2D r = (RenderTarget2D)texture;
					graphics = new XnaGraphics(((XnaPlatform)MEAT.Platform).Game.GraphicsDevice, r);
				}
				return graphics;
				
			}
		}
		
		/// <summary>
		/// Peer Object
		/// </summary>
		public object Peer
		{
			get { return texture; }
		}	
	}
}
