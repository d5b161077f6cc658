/*
 * Wraps one collision shape, either a convex polygon (which also holds rectangles) or a circle. A
 * type code chooses the live shape, and each method switches on it to forward the call. Instances
 * come only from the static factories or from Clone, which set the shape and its type together.
 * Scale and rotation are stored here and pushed down to the shape. CollidesWith asks the shape for
 * a Collision and then labels it with the sprites that own the two boundaries.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace com.alremex.meat
{
    public class CollisionBoundary
    {
        /// <summary>
        /// Owning sprite. CollidesWith copies it into the Collision; when it is null, the
        /// Collision's sprite fields stay unset.
        /// </summary>
        internal Sprite sprite;
        public const int TYPE_CONVEX_POLYGON = 0;
        public const int TYPE_CIRCLE = 1;
        public const int TYPE_RECTANGLE = 2;
        /// <summary>
        /// Selects which of polygon or circle is in use. The factories set only the matching field,
        /// so the other one stays null.
        /// </summary>
        private int type;

        public MEATPolygon polygon;
        public MEATCircle circle;

        private float scale_x;
        private float scale_y;
        private float rotation;

        public static CollisionBoundary FromConvexPolygon(float[][] points)
        {
            return new CollisionBoundary()
            {
                polygon = new MEATPolygon(points),
                type = TYPE_CONVEX_POLYGON
            };
        }

        public static CollisionBoundary FromConvexPolygon(MEATPolygon p)
        {
            return new CollisionBoundary()
            {
                polygon = p,
                type = TYPE_CONVEX_POLYGON
            };
        }

        /// <summary>
        /// Rectangles are stored as polygons and take the same code paths. The separate type is
        /// kept so that Clone and CopyFromRect can report the shape as a rectangle.
        /// </summary>
        public static CollisionBoundary FromRect(MEATRectangle rect)
        {
            return new CollisionBoundary()
            {
                polygon = new MEATPolygon(rect),
                type = TYPE_RECTANGLE
            };
        }

        public static CollisionBoundary FromRect(float x, float y, float width, float height)
        {
            return new CollisionBoundary()
            {
                polygon = new MEATPolygon(x, y, width, height),
                type = TYPE_RECTANGLE
            };
        }

        public static CollisionBoundary FromCircle(float radius)
        {
            return new CollisionBoundary()
            {
                circle = new MEATCircle(radius),
                type = TYPE_CIRCLE
            };
        }

        /// <summary>
        /// Last position passed to SetLocation.
        /// </summary>
        private float[] loc = new float[2];

        /// <summary>
        /// Private, so every instance is built with a shape already chosen. Scale starts at 1 and
        /// rotation at 0.
        /// </summary>
        private CollisionBoundary()
        {
            this.scale_x = 1;
            this.scale_y = 1;
            this.rotation = 0;
        }

        /// <summary>
        /// Clones the live shape first, because the property setters below forward to whichever
        /// shape the type selects. For a circle, the ScaleX setter also copies its value into
        /// scale_y, and ScaleY is then set afterwards.
        /// </summary>
        public CollisionBoundary Clone()
        {
            CollisionBoundary c = new CollisionBoundary();

            switch (type)
            {
                case TYPE_CONVEX_POLYGON:
                case TYPE_RECTANGLE:
                    c.polygon = polygon.Clone();
                    if(type == TYPE_RECTANGLE)
                    {
                        c.type = TYPE_RECTANGLE;
                    }
                    else
                    {
                        c.type = TYPE_CONVEX_POLYGON;
                    }
                    
                    break;
                case TYPE_CIRCLE:
                    c.circle = circle.Clone();
                    c.type = TYPE_CIRCLE;
                    break;
                default:
                    break;
            }

            c.Rotation = rotation;
            c.ScaleX = ScaleX;
            c.ScaleY = ScaleY;
            return c;
        }

        public void CopyFromRect(MEATRectangle r)
        {
            CopyFromRect(r[0], r[1], r[2], r[3]);
        }

        /// <summary>
        /// Reuses the existing polygon in place when it is already rectangular; otherwise it builds
        /// a new one. Either way, the type becomes TYPE_RECTANGLE.
        /// </summary>
        public void CopyFromRect(float x, float y, float width, float height)
        {
            if (polygon.IsRect)
            {
                polygon.FromRect(x, y, width, height);
            }
            else
            {
                polygon = new MEATPolygon(x, y, width, height);
            }
            type = TYPE_RECTANGLE;
        }

        public void Draw(Graphics g, int h, int v)
        {
            switch (type)
            {
                case TYPE_CONVEX_POLYGON:
                case TYPE_RECTANGLE:
                    polygon.Draw(g, h, v);
                    break;
                case TYPE_CIRCLE:
                    circle.Draw(g, h, v);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Both shape kinds receive the same x and y.
        /// </summary>
        internal void SetLocation(float x, float y)
        {
            loc[0] = x;
            loc[1] = y;

            switch (type)
            {
                case TYPE_CONVEX_POLYGON:
                case TYPE_RECTANGLE:
                    polygon.SetLocation(x, y);
                    break;
                case TYPE_CIRCLE:
                    circle.SetLocation(x, y);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Sets both axes at once; a circle takes the value as its single scale.
        /// </summary>
        public float Scale
        {
            set
            {
                scale_x = value;
                scale_y = value;

                switch (type)
                {
                    case TYPE_CONVEX_POLYGON:
                    case TYPE_RECTANGLE:
                    polygon.ScaleX = value;
                    polygon.ScaleY = value;
                        break;
                    case TYPE_CIRCLE:
                        circle.Scale = value;
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// A circle has one scale, so setting ScaleX on a circle also sets scale_y. For example,
        /// ScaleX = 2 leaves both ScaleX and ScaleY at 2. On a polygon, the two axes stay
        /// independent.
        /// </summary>
        public float ScaleX
        {
            get
            {
                return scale_x;
            }
            set
            {
                scale_x = value;

                switch (type)
                {
                    case TYPE_CONVEX_POLYGON:
                    case TYPE_RECTANGLE:
                        polygon.ScaleX = value;
                        break;
                    case TYPE_CIRCLE:
                        circle.Scale = value;
                        scale_y = value;
                        break;
                    default:
                        return;
                }
            }
        }

        public float ScaleY
        {
            get
            {
                return scale_y;
            }
            set
            {
                // Mirrors ScaleX: on a circle, this also overwrites scale_x with the same value.
                scale_y = value;
                switch (type)
                {
                    case TYPE_CONVEX_POLYGON:
                    case TYPE_RECTANGLE:
                        polygon.ScaleY = value;
                        break;
                    case TYPE_CIRCLE:
                        circle.Scale = value;
                        scale_x = value;
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// The value is stored for every type but is passed only to a polygon, since rotating a
        /// circle changes nothing. It is still kept so that Clone carries it over.
        /// </summary>
        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;

                switch (type)
                {
                    case TYPE_CONVEX_POLYGON:
                    case TYPE_RECTANGLE:
                        polygon.Rotation = value;
                        break;
                    case TYPE_CIRCLE:
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Returns null for an unrecognised type.
        /// </summary>
        public MEATRectangle BoundingBox
        {
            get
            {
                switch (type)
                {
                    case TYPE_CONVEX_POLYGON:
                    case TYPE_RECTANGLE:
                        return polygon.BoundingBox;
                    case TYPE_CIRCLE:
                        return circle.BoundingBox;
                    default:
                        return null;
                }
            }
        }

        public Boolean ContainsPoint(float x, float y)
        {
            switch (type)
            {
                case TYPE_CONVEX_POLYGON:
                case TYPE_RECTANGLE:
                    return polygon.ContainsPoint(x, y);
                case TYPE_CIRCLE:
                    return circle.ContainsPoint(x, y);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Covers all four pairings of polygon and circle on either side. A null result from the
        /// shape test means no Collision, and null is returned.
        /// </summary>
        public Collision CollidesWith(CollisionBoundary c)
        {
            Collision result = null;
            switch (type)
            {
                case TYPE_CONVEX_POLYGON:
                case TYPE_RECTANGLE:
                    if (c.type == TYPE_RECTANGLE || c.type == TYPE_CONVEX_POLYGON)
                    {
                        result = polygon.CollidesWith(c.polygon);
                    }
                    else
                    {
                        result = polygon.CollidesWith(c.circle);
                    }
                    break;
                case TYPE_CIRCLE:
                    if (c.type == TYPE_RECTANGLE || c.type == TYPE_CONVEX_POLYGON)
                    {
                        result = circle.CollidesWith(c.polygon);
                    }
                    else
                    {
                        result = circle.CollidesWith(c.circle);
                    }
                    break;
                default:
                    break;
            }

            if (result == null)
            {
                return null;
            }

            // Sprites are attached only when this boundary has one; c.sprite may still be null.
            if (sprite != null)
            {
                // The shape test records which shape it treats as object_a. If that is this
                // boundary's own shape, this sprite becomes sprite_a; otherwise the two sprites
                // are swapped. This keeps each sprite paired with its own axis for
                // GetAxisForSprite and PushBackSprites.
                if (result.object_a == polygon || result.object_a == circle)
                {
                    result.sprite_a = sprite;
                    result.sprite_b = c.sprite;
                }
                else
                {
                    result.sprite_a = c.sprite;
                    result.sprite_b = sprite;
                }
            }

            return result;
        }

    }
}
