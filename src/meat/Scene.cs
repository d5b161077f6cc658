using System;
#if NOVALIDATE
#else
using System.Xml.Schema;
#endif

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace com.alremex.meat
{
    /// <summary>
    /// The Scene class is the foundation of any game project.	Each Scene acts as a container and can have its own background color and clipping bounds.
    /// This means that in a game, you can have one Scene that acts as the background image and another as the visible "game surface".	<para />
    ///
    /// Scenes hold a stack of Sprite objects as a result of Sprite.addScene() or Scene.addSprite(); they are rendered back to front.
    /// Add new Scenes generally via Movie.add().
    /// </summary>
    public class Scene : Sprite
    {
        public static bool LEGACY_POINTER_EVENTS = false;
        public const int ALWAYS = 804001;
        /// <summary>
        /// loc[] indexes.
        /// </summary>
        public const int X = Movie.X;
        public const int Y = Movie.Y;
        public const int NEVER = 0;
        public static int ONCE = 1;
        public int redraw_mode = ALWAYS;
        private bool redraw_when_hidden = false;

        internal bool root_scene = false;

        private MEATRectangle scratch_rect = new MEATRectangle();
        private bool scale_sprites = true;
        private bool scale_locations = true;
        private bool rotate_sprites = true;
        private bool rotate_locations = true;

        private Sprite foreground;	// Foreground, Root = Background
        private Sprite root;		// Foreground, Root = Background



        public bool frozen;

        private MEATColor bgcolor;
        private MEATRectangle bounds;
        private MEATRectangle default_bounds;      //The union of the boundaries of all sprites contained in this scene
        private MEATRectangle clip_shape;

        private MEATRectangle temp_clip;    // a one-frame clip
        private MEATRectangle scratch_bounds;

        private MEATRectangle rect_fill = new MEATRectangle();

        private float h_screen_offset, v_screen_offset;


        public Scene()
        {
        }

        /// <summary>
        /// Creates a new scene.
        /// Call either Scene.addSprite(), in which channel is initialized by the z-index,
        /// or call Sprite.addToScene(), in which case you can alter the channel,
        /// then order the object into the channel-sorted Scene stack.
        /// </summary>
        /// <param name="x">Sets the X of the bounds and clip shape</param>
        /// <param name="y">Sets the Y of the bounds and clip shape</param>
        /// <param name="width">Sets the width of the bounds and clip shape</param>
        /// <param name="height">Sets the height of the bounds and clip shape</param>
        public Scene(int x, int y, int width, int height) : base(Actor.blank_actor)
        {
            bounds = new MEATRectangle(x, y, width, height);
            scratch_bounds = new MEATRectangle(x, y, width, height);
            clip_shape = new MEATRectangle(x, y, width, height);

            CollisionBoundary = CollisionBoundary.FromRect(new MEATRectangle(x, y, width, height));
        }


        public override MEATRectangle Bounds
        {
            get
            {
                translateBounds(loc[0], loc[1]);

                if (scratch_bounds != null)
                {
                    return scratch_bounds;
                }
                else
                {
                    return empty_bounds;
                }
            }
            set
            {
                if (bounds == null)
                {
                    bounds = new MEATRectangle();
                    scratch_bounds = new MEATRectangle();
                }

                bounds.CopyFrom(value);
                scratch_bounds.CopyFrom(value);
            }
        }



        /**
        * Add a Sprite at the given channel, keeping the Scene stack sorted by channel.
        */
        public virtual void addSprite(Sprite sprite, int c)
        {
            sprite.channel = c;

            if (root == null)
            {
                root = sprite;
                foreground = sprite;
                sprite.next = null;
                sprite.last = null;
            }
            // is this on the top of the chain?
            else if (c >= foreground.channel)
            {
                sprite.last = foreground;
                foreground.next = sprite;
                foreground = sprite;
            }
            // is this at the bottom of the chain?
            else if (c < root.channel)
            {
                sprite.next = root;
                root.last = sprite;
                root = sprite;
            }

            else
            {
                LinearInsertForegroundFirst(sprite, c);
            }

            if (bounds == null)
            {
                calculateDefaultBounds();
            }

            sprite.flags |= Sprite.ONSTAGE;
            sprite.AddedToScene(this);
        } // end addSprite()


        private void LinearInsertForegroundFirst(Sprite sprite, int c)
        {
            // put it in the correct place
            for (Sprite link = foreground; link != null; link = link.last)
            {
                // if link is same chan or lower chan, add it on top of that
                if (link.channel <= c)
                {
                    sprite.next = link.next;
                    sprite.last = link;
                    link.next = sprite;
                    if (sprite.next != null)
                    {
                        sprite.next.last = sprite;
                    }
                    else
                    {
                        foreground = sprite;
                    }
                    break;
                }

                // otherwise, search add it to the bottom of the stack
                else
                {
                    // if there's nothing beneath this link
                    if (link.last == null)
                    {
                        sprite.next = root;
                        root.last = sprite;
                        root = sprite;
                        break;
                    }
                }
            } // end for c
        } // end LinearInsertForegroundFirst()


        private void LinearInsertBackgroundFirst(Sprite sprite, int c)
        {
            //find the correct spot
            for (Sprite link = root; link != null; link = link.next)
            {
                //if this link's channel > screen channel, it goes under there
                if (link.channel > c)
                {

                    sprite.next = link; //take this link's next and use it for this
                    sprite.last = link.last;
                    if (sprite.last != null)
                    {
                        sprite.last.next = sprite;
                    }
                    link.last = sprite;
                    if (root == link)
                    {
                        root = sprite; //that's it!
                    }
                    link = null;

                    break;
                }
                //got to the top of the stack, so the screen object is simply the next
                else
                {

                    //set the objects accordingly
                    if (link.next == null)
                    {
                        link.next = sprite;  //add link to link directly above
                        sprite.last = link;
                        sprite.next = null;	//take this link's next and use it for this

                        link = null; //that's it!


                        foreground = sprite;

                        break;
                    }
                }


            }
        } // end LinearInsertBackgroundFirst()


        /**
        * Add a Sprite at its own current channel.
        */
        public void addSprite(Sprite s)
        {
            addSprite(s, s.channel);
        }



        internal override void observerSpriteDied(SpriteObserver observer)
        {
            base.observerSpriteDied(observer);

            Sprite link = root;
            while (link != null)
            {
                Sprite next = link.next;
                removeSprite(link);
                link.die();
                link = next;
            }
        }

        /// <summary>
        /// Pull a Sprite out of the scene.
        /// </summary>
        /// <param name="sprite">The Sprite to remove</param>
        public void removeSprite(Sprite sprite)
        {
            if (sprite.last != null)
            {
                sprite.last.next = sprite.next;
            }
            if (sprite.next != null)
            {
                sprite.next.last = sprite.last;
            }
            if (root == sprite)
            {
                root = sprite.next;
            }
            if (foreground == sprite)
            {
                foreground = sprite.last;
            }

            if (sprite.next == null && sprite.last == null && root != null)
            {
                MEAT.Platform.Debug("?");
            }

            sprite.next = null;
            sprite.last = null;
            sprite.flags &= ~0x800;
            sprite.OnRemovedFromScene();

            // if the removed sprite had pool auto-release turned on, return it to the pool.
            if (sprite.PoolAutoRelease)
            {
                PoolRelease(sprite);
            }
        } // end removeSprite

        #region Background Color // properties BGColor
        // ===============================

        /// <summary>
        /// This is the background color of the Scene, filled behind its sprites.
        /// </summary>
        public virtual MEATColor BgColor
        {
            get
            {
                return bgcolor;
            }
            set
            {
                bgcolor = value;
            }
        }

        #endregion // end BgColor properties



        /**
       * Called by checkCollisions, which is called from update. Checks other sprites for collision.
       */
        internal override bool checkCollisions(byte timestamp)
        {
            if (frozen)
                return true;
            // update children if exists
            for (Sprite link = root; link != null; link = link.next)
            {
                if (((link.flags & Sprite.CHECK_COLLISIONS)) > 0 && ((link.flags & Sprite.UPDATE)) > 0)
                {
                    link.checkCollisions(timestamp);
                }
            }//  end for

            return base.checkCollisions(timestamp);
        } // end checkCollisions()

        /**
        * Before any drawing, this function should be called.
        * Scene.update() really does a pre-update for all Sprites in a certain Scene, calling
        * their update() methods in sequence. Generally, this is done once per frame.
        */
        sealed internal override bool update(byte timestamp)
        {
            if (frozen)
                return true;
            // update children if exists
            for (Sprite link = root; link != null; link = link.next)
            {
                if (((link.flags & Sprite.UPDATE)) > 0)
                {
                    link.update(timestamp);
                }
            }//  end for

            return base.update(timestamp);
        } // end update()



        public virtual void clear() //Reset
        {

            Sprite link = root;

            while (link != null)
            {
                Sprite next = link;
                link = link.next; //so we can set this to null (possible memory managment + disposal)

                next.last = null;
                next.next = null;
            }

            root = null;
            foreground = null;
        }




        private static void ClipRect(MEATRectangle original, MEATRectangle clip)
        {

            float x1 = (original[0] > clip[0]) ? original[0] : clip[0]; //the larger of the two Xs
            float y1 = (original[1] > clip[1]) ? original[1] : clip[1]; //the larger of the the Ys
            float w1 = (original[0] + original[2] < clip[0] + clip[2]) ? original[0] + original[2] - x1 : clip[0] + clip[2] - x1;
            float h1 = (original[1] + original[3] < clip[1] + clip[3]) ? original[1] + original[3] - y1 : clip[1] + clip[3] - y1;

            original[0] = x1 > 0 ? x1 : 0;
            original[1] = y1 > 0 ? y1 : 0;
            original[2] = w1 > 0 ? w1 : 0;
            original[3] = h1 > 0 ? h1 : 0;
        }


        public override bool drawToScreen(float h, float v, Graphics g)
        {
            if (!Movie.transition_in_progress)
            {
                if (redraw_mode == NEVER)
                {
                    if (!redraw_when_hidden || (!Movie.hidden))
                        return true;
                }

                if (redraw_mode != ALWAYS && redraw_mode > 0)
                {
                    redraw_mode--;
                }
            }

            h_screen_offset = h - loc[0];
            v_screen_offset = v - loc[1];

            MEATRectangle original_clip = Movie.current_clip;


            if (clip_shape != null)
            {

                MEATRectangle clip;

                if (temp_clip == null)
                {
                    clip = translateClipShape(h, v);
                }
                else
                {
                    clip = new MEATRectangle();
                    clip.CopyFrom(temp_clip);
                    clip[0] += h;
                    clip[1] += v;
                }

                if (ScaleX != 1.0 || ScaleY != 1.0)
                {
                    clip[0] *= ScaleX;
                    clip[1] *= ScaleY;
                    clip[2] *= ScaleX;
                    clip[3] *= ScaleY;
                }

                ClipRect(clip, Movie.current_clip);
                Movie.current_clip = clip;
                g.SetClip(clip.IntX, clip.IntY, clip.IntWidth, clip.IntHeight);

                temp_clip = null;

                if (bgcolor != null)
                {
                    g.SetColor(bgcolor);
                    g.FillRect(clip.IntX, clip.IntY, clip.IntWidth, clip.IntHeight);
                }
            }



            // draw the BG color
            if (bgcolor != null && scratch_bounds != null && clip_shape == null)
            {
                rect_fill.CopyFrom(Bounds);
                if (ScaleX != 1.0 || ScaleY != 1.0)
                {
                    rect_fill[0] *= ScaleX;
                    rect_fill[1] *= ScaleY;
                    rect_fill[2] *= ScaleX;
                    rect_fill[3] *= ScaleY;
                }

                g.SetColor(bgcolor);
                g.FillRect((int)Math.Round(rect_fill[0] + h_screen_offset), (int)Math.Round(rect_fill[1] + v_screen_offset), rect_fill.IntWidth, rect_fill.IntHeight);
            }


            // draw artwork
            if (actor != Actor.blank_actor)
            {
                base.drawToScreen(h, v, g);
            }

            // draw the sprites from background to foreground
            for (Sprite link = root; link != null; )
            {
                Sprite next = link.next;
                DrawSprite(link, h, v, g);
                if (link.getFlag(Sprite.UPDATE))
                {
                    link.postupdate();
                }
                link = next;
            }

            if (clip_shape != null)
            {
                Movie.current_clip = original_clip;
                g.SetClip(original_clip.IntX, original_clip.IntY, original_clip.IntWidth, original_clip.IntHeight);
            }

            return true;
        } // end drawToScreen


        protected virtual void DrawSprite(Sprite sprite, float h, float v, Graphics g)
        {
            float original_scale_x0 = 0f;
            float original_scale_y0 = 0f;
            float original_rotation = 0f;
            float original_opacity = 0f;
            float original_loc_x0 = sprite.loc[0];
            float original_loc_y0 = sprite.loc[1];
            float original_offset_x = sprite.TransformOffsetX;
            float original_offset_y = sprite.TransformOffsetY;

            Tween original_tween_scale_x = null;
            Tween original_tween_scale_y = null;
            Tween original_tween_rotation = null;
            Tween original_tween_opacity = null;
            ColorTween original_tween_color = null;

            bool pool_state;

            MEATColor original_color = MEATColor.White;

            // Scale
            if (ScaleX != 1.0)
            {
                if (scale_sprites)
                {
                    original_scale_x0 = sprite.ScaleX;
                    original_tween_scale_x = sprite.tween_scale_x;
                    if (original_tween_scale_x != null)
                    {
                        pool_state = original_tween_scale_x.PoolAutoRelease;
                        original_tween_scale_x.PoolAutoRelease = false;
                        sprite.ScaleX = original_scale_x0 * ScaleX;
                        original_tween_scale_x.PoolAutoRelease = pool_state;
                    }
                    else
                    {
                        sprite.ScaleX = original_scale_x0 * ScaleX;
                    }
                }
                if (scale_locations)
                {
                    sprite.loc[0] *= ScaleX;
                }
            }
            if (ScaleY != 1.0)
            {
                if (scale_sprites)
                {
                    original_scale_y0 = sprite.ScaleY;
                    original_tween_scale_y = sprite.tween_scale_y;
                    if (original_tween_scale_y != null)
                    {
                        pool_state = original_tween_scale_y.PoolAutoRelease;
                        original_tween_scale_y.PoolAutoRelease = false;
                        sprite.ScaleY = original_scale_y0 * ScaleY;
                        original_tween_scale_y.PoolAutoRelease = pool_state;
                    }
                    else
                    {
                        sprite.ScaleY = original_scale_y0 * ScaleY;
                    }
                }
                if (scale_locations)
                {
                    sprite.loc[1] *= ScaleY;
                }
            }

            // Rotation
            if (Rotation != 0f)
            {
                if (rotate_sprites)
                {
                    original_rotation = sprite.Rotation;

                    original_tween_rotation = sprite.tween_rotation;
                    if (original_tween_rotation != null)
                    {
                        pool_state = original_tween_rotation.PoolAutoRelease;
                        original_tween_rotation.PoolAutoRelease = false;
                        sprite.Rotation = original_rotation + Rotation;
                        original_tween_rotation.PoolAutoRelease = pool_state;
                    }
                    else
                    {
                        sprite.Rotation = original_rotation + Rotation;
                    }
                }
                if (rotate_locations)
                {
                    RotateSpriteLocation(sprite, Rotation);
                }
            }

            // Opacity
            if (Opacity != 1.0)
            {
                original_opacity = sprite.Opacity;
                original_tween_opacity = sprite.tween_opacity;
                if (original_tween_opacity != null)
                {
                    pool_state = original_tween_opacity.PoolAutoRelease;
                    original_tween_opacity.PoolAutoRelease = false;
                    sprite.Opacity = original_opacity * Opacity;
                    original_tween_opacity.PoolAutoRelease = pool_state;
                }
                else
                {
                    sprite.Opacity = original_opacity * Opacity;
                }
            }

            // Tint
            if (Tint != null)
            {
                original_color = sprite.Tint;
                original_tween_color = sprite.tween_color;
                sprite.Tint = (original_color != null) ? original_color.Multiply(Tint) : Tint;
            }

            // draw the sprite
            if (!sprite.draw(h, v, g))
            {
                sprite.die();
                removeSprite(sprite);
                return;
            }

            // reset original values
            if (ScaleX != 1.0)
            {
                if (scale_sprites)
                {
                    if (original_tween_scale_x == null)
                    {
                        sprite.ScaleX = original_scale_x0;
                    }
                    else
                    {
                        sprite.tween_scale_x = original_tween_scale_x;
                    }
                }
                if (scale_locations)
                {
                    sprite.loc[0] = original_loc_x0;
                }
            }
            if (ScaleY != 1.0)
            {
                if (scale_sprites)
                {
                    if (original_tween_scale_y == null)
                    {
                        sprite.ScaleY = original_scale_y0;
                    }
                    else
                    {
                        sprite.tween_scale_y = original_tween_scale_y;
                    }
                }
                if (scale_locations)
                {
                    sprite.loc[1] = original_loc_y0;
                }
            }
            if (Rotation != 0f)
            {
                if (rotate_sprites)
                {
                    if (original_tween_rotation == null)
                    {
                        sprite.Rotation = original_rotation;
                    }
                    else
                    {
                        sprite.tween_rotation = original_tween_rotation;
                    }
                }
                if (rotate_locations)
                {
                    sprite.loc[0] = original_loc_x0;
                    sprite.loc[1] = original_loc_y0;
                    sprite.TransformOffsetX = original_offset_x;
                    sprite.TransformOffsetY = original_offset_y;
                }
            }
            if (Opacity != 1.0)
            {
                if (original_tween_opacity == null)
                {
                    sprite.Opacity = original_opacity;
                }
                else
                {
                    sprite.tween_opacity = original_tween_opacity;
                }
            }
            if (Tint != null)
            {
                if (original_tween_color == null)
                {
                    sprite.Tint = original_color;
                }
                else
                {
                    sprite.tween_color = original_tween_color;
                }
            }
        } // end DrawSprite()


        /// <summary>
        /// Rotate a sprite's location around the point (0,0)
        /// </summary>
        public void RotateSpriteLocation(Sprite sprite, float fp_deg)
        {
            float rad_angle = MEATVector.ToRadians(fp_deg);
            float sin_angle = (float)Math.Sin(rad_angle);
            float cos_angle = (float)Math.Cos(rad_angle);

            float x2 = (cos_angle * (sprite.loc[0] + sprite.TransformOffsetXTransformed)) - (sin_angle * (sprite.loc[1] + sprite.TransformOffsetYTransformed));
            float y2 = (sin_angle * (sprite.loc[0] + sprite.TransformOffsetXTransformed)) + (cos_angle * (sprite.loc[1] + sprite.TransformOffsetYTransformed));
            sprite.loc[0] = x2;
            sprite.loc[1] = y2;

            // doing this for lack of ability to rotate offsets for now
            sprite.TransformOffsetX = 0;
            sprite.TransformOffsetY = 0;
        }


        public MEATRectangle TempClip
        {
            set
            {
                temp_clip = value;
            }
        }


        internal static readonly MEATRectangle empty_bounds = new MEATRectangle(0, 0, 0, 0);


        public virtual void calculateDefaultBounds()
        {
            bounds = null;
            if (default_bounds == null) //do it only once, "sizing a scene"
            {
                default_bounds = new MEATRectangle();
                scratch_bounds = new MEATRectangle();
            }

            Sprite link = root;
            if (link == null)
            {
                return;
            }


            default_bounds.CopyFrom(link.Bounds);

            link = link.next;

            for (; link != null; link = link.next)
            {
                default_bounds = MEATRectangle.Union(default_bounds, link.Bounds);
            } // end for

            scratch_bounds.CopyFrom(default_bounds);

            CollisionBoundary = CollisionBoundary.FromRect(default_bounds[0], default_bounds[1], default_bounds[2], default_bounds[3]);

            translateBounds(loc[0], loc[1]);
        }

        public virtual void calculateDefaultBoundsWithCollisionRects()
        {
            if (default_bounds == null) //do it only once, "sizing a scene"
            {
                default_bounds = new MEATRectangle();
                scratch_bounds = new MEATRectangle();
            }

            if (bounds == null)
            {
                bounds = new MEATRectangle();
            }

            Sprite link = root;
            if (link == null)
            {
                return;
            }

            default_bounds.CopyFrom(link.CollisionBoundary.BoundingBox);

            link = link.next;

            for (; link != null; link = link.next)
            {
                default_bounds = MEATRectangle.Union(default_bounds, link.CollisionBoundary.BoundingBox);
            } // end for

            scratch_bounds.CopyFrom(default_bounds);

            bounds.CopyFrom(default_bounds);

            CollisionBoundary = CollisionBoundary.FromRect(default_bounds[0], default_bounds[1], default_bounds[2], default_bounds[3]);

            translateBounds(loc[0], loc[1]);
        }



        /// <summary>
        /// Sets the scene to be clipped to a specific shape. This is separate from the scene's Bounds, which
        /// is equivalent to the shape and area that is actually boxed-in with the "clip shape" being the container.
        /// </summary>
        /// <param name="x">X value of the new shape</param>
        /// <param name="y">Y value of the new shape</param>
        /// <param name="width">Width (X size) of the new shape</param>
        /// <param name="height">Height (Y-size) of the new shape</param>
        public virtual void SetClipShape(float x, float y, float width, float height)
        {
            if (clip_shape == null)
            {
                clip_shape = new MEATRectangle();
            }
            clip_shape[0] = x;
            clip_shape[1] = y;
            clip_shape[2] = width;
            clip_shape[3] = height;

            // set up bounds
            if (bounds == null)
            {
                bounds = new MEATRectangle();
            }

            if (scratch_bounds == null)
            {
                scratch_bounds = new MEATRectangle();
            }

            bounds.CopyFrom(clip_shape);
            scratch_bounds.CopyFrom(clip_shape);

            CollisionBoundary = CollisionBoundary.FromRect(new MEATRectangle(x, y, width, height));
        }



        /// <summary>
        /// The shape the scene is clipped to, relative to the scene's location.
        /// </summary>
        public virtual MEATRectangle ClipShape
        {
            get
            {
                return clip_shape;
            }
            set
            {
                clip_shape = value;
            }
        }

        /// <summary>
        /// Using the current bounds, set the shape area.
        /// </summary>
        public virtual void SetClipShapeToBounds()
        {
            clip_shape = new MEATRectangle(scratch_bounds[0] - loc[0], scratch_bounds[1] - loc[1], scratch_bounds[2], scratch_bounds[3]);
        }

        private MEATRectangle translateClipShape(float h, float v)
        {
            if (clip_shape == null)
            {
                return null;
            }

            scratch_rect[0] = clip_shape[0] + h;
            scratch_rect[1] = clip_shape[1] + v;

            scratch_rect[2] = clip_shape[2];
            scratch_rect[3] = clip_shape[3];

            return scratch_rect;
        }

        private void translateBounds(float h, float v)
        {
            if (bounds != null)
            {
                scratch_bounds[0] = (bounds[0] + h);
                scratch_bounds[1] = (bounds[1] + v);
            }
            else if (default_bounds != null)
            {
                scratch_bounds[0] = (default_bounds[0] + h);
                scratch_bounds[1] = (default_bounds[1] + v);
            }
        }


        public virtual Sprite Root
        {
            get
            {
                return root;
            }
        }


        public virtual void zSort()
        {
            if (root == null) return;

            Sprite link = root.next;

            while (link != null)
            {
                if (link.last.channel > link.channel)
                {
                    Sprite next = link.next;
                    Sprite store = link.last;

                    while (store != null && store.channel > link.channel)
                    {
                        store = store.last;
                    }

                    link.last.next = link.next;

                    if (link.next != null)
                    {
                        link.next.last = link.last;
                    }
                    else
                    {
                        foreground = link.last;
                    }

                    if (store == null)
                    {
                        link.last = null;
                        link.next = root;
                        root.last = link;
                        root = link;
                    }
                    else
                    {
                        link.next = store.next;
                        link.last = store;
                        store.next = link;
                        link.next.last = link;
                    }

                    link = next;
                }
                else
                {
                    link = link.next;
                }
            }
        }

        public virtual void zSortInverted()
        {
            // Z sort from the top to the bottom
            if (root == null)
            {
                return;
            }

            foreground = root;
            while (foreground.next != null)
            {
                foreground = foreground.next;
            }
            Sprite _fg = ForegroundSprite;

            Sprite link = foreground;
            link = link.last;

            while (link != null)
            {
                if (link.next.channel > link.channel)
                {
                    Sprite next = link.last;
                    Sprite store = link.next;

                    while (store != null && store.channel > link.channel)
                    {
                        store = store.next;
                    }

                    link.next.last = link.last;

                    if (link.last != null)
                    {
                        link.last.next = link.next;
                    }
                    else
                    {
                        root = link.next;
                    }

                    if (store == null)
                    {
                        link.next = null;
                        link.last = foreground;
                        foreground.next = link;
                        foreground = link;
                    }
                    else
                    {
                        link.last = store.last;
                        link.next = store;
                        store.last = link;
                        link.last.next = link;
                    }

                    link = next;
                }
                else
                {
                    link = link.last;
                }
            }
        }

        public virtual void debugChannels()
        {
            for (Sprite link = root; link != null; link = link.next)
            {
            }
        }

        public virtual Sprite ForegroundSprite
        {
            get
            {
                return foreground;
            }
        }

        // The following method is called recursively to emit a pointerEvent over all scenes, from fg to bg.
        //			 when we come back, we are also in descending transformations.
        public override bool pointerEvent(PointerEvent pe, int rel_id, int rel_x, int rel_y)
        {
            // counter from Movie down: position of mouse from origin of Movie top-left pixel. 0 initially.
            int new_x = rel_x - (int)Math.Round(loc[0]);
            int new_y = rel_y - (int)Math.Round(loc[1]);

            for (Sprite link = ForegroundSprite; link != null; link = link.last)
            {
                if (link.getFlag(Sprite.FLAG_DO_POINTER_EVENTS))
                {
                    if (LEGACY_POINTER_EVENTS)
                    {
                        if (legacyPointerEvent(link, pe, rel_id, new_x, new_y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (newPointerEvent(link, pe, rel_id, new_x, new_y))
                        {
                            return true;
                        }
                    }
                }
            } // end for

            // we haven't found a match in this scene, so let's go to the "parent" scene.
            return base.pointerEvent(pe, rel_id, rel_x, rel_y);
        } // end pointerEvent()



        private bool legacyPointerEvent(Sprite link, PointerEvent pe, int event_type, int x_relative, int y_relative)
        {
            //  1) Determine whether the link contains the mouse as it's current working cursor; if it collides with it, we go into pointer
            // event sending phase; else we continue our loop.
            // 2) If we don't find it, we fall back into the "if" test-failing case, when our link value iterates to null.

            if (link.CollisionBoundary.ContainsPoint(x_relative, y_relative))
            {
                // note that Sprite.pointerEvent _returns_ true or false; if true, stops descending down the
                // Scenes; if not, keep looking!
                if (link.pointerEvent(pe, event_type, x_relative, y_relative))
                {
                    // stops further Scene.pointerEvents from propagating
                    return true;
                }

            }

            return false;
        } // end legacyPointerEvent


        private bool newPointerEvent(Sprite link, PointerEvent pe, int event_type, int x_relative, int y_relative)
        {
            if (link.CollisionBoundary.ContainsPoint(x_relative, y_relative))
            {
                int se_type = event_type;

                switch (event_type)
                {
                    case PointerEvent.PRESSED:
                        se_type = PointerEvent.PRESSED;
                        link.setFlag(FLAG_POINTER_OVER, true);
                        break;
                    case PointerEvent.MOVED:
                    case PointerEvent.OVER:
                        if (link.getFlag(Sprite.FLAG_POINTER_OVER))
                        {
                            se_type = PointerEvent.MOVED;
                        }
                        else
                        {
                            se_type = PointerEvent.OVER;
                        }
                        link.setFlag(FLAG_POINTER_OVER, true);
                        break;
                    case PointerEvent.RELEASED:
                        se_type = PointerEvent.RELEASED;
                        link.setFlag(FLAG_POINTER_OVER, false);
                        break;
                    default:
                        break;
                }

                if (link.pointerEvent(pe, se_type, x_relative, y_relative))
                {
                    return true;
                }

            }
            else
            {
                if (link.getFlag(Sprite.FLAG_POINTER_OVER) && event_type != PointerEvent.RELEASED && event_type != PointerEvent.PRESSED)
                {
                    link.setFlag(FLAG_POINTER_OVER, false);
                    if (link.pointerEvent(pe, PointerEvent.OUT, x_relative, y_relative))
                    {
                        return true;
                    }
                }
                else
                {
                    link.setFlag(FLAG_POINTER_OVER, false);
                }
            }

            return false;
        } // end newPointerEvent



        public virtual void flush()
        {
            for (Sprite link = root; link != null; link = link.next)
            {
                if (link is Scene)
                {
                    ((Scene)link).flush();
                }

                link.Actor.clear();
            }
        }

        public bool RotateSpriteActors
        {
            get { return rotate_sprites; }
            set { rotate_sprites = value; }
        }

        public bool RotateSpriteLocations
        {
            get { return rotate_locations; }
            set { rotate_locations = value; }
        }
    }
}
