/*
 * A circle collision shape with a centre, a radius, a scale factor and a cached axis-aligned
 * bounding box. The box is rebuilt when radius or scale change and is shifted by the move delta in
 * SetLocation; this keeps it in step for the quick rejection test in CollidesWith.
 * Circle-against-polygon tests are handed to the polygon.
 */
using System;

namespace com.alremex.meat
{
    public class MEATCircle
    {

        private float radius;
        private float centre_x, centre_y;
        private float scale;

        private MEATRectangle bounds;


        public MEATColor color = MEATColor.Green;

        /// <summary>
        /// A scratch vector for the span between the two centres, reused by every CollidesWith
        /// call.
        /// </summary>
        private MEATVector dbc = new MEATVector();


        public MEATCircle(float radius)
        {
            this.radius = radius;
            centre_x = centre_y = 0;
            scale = 1;

            // The initial box assumes centre (0,0) and scale 1: radius 5 gives (-5,-5,10,10).
            bounds = new MEATRectangle(-radius, -radius, radius * 2, radius * 2);
        }


        public MEATCircle Clone()
        {
            MEATCircle c = new MEATCircle(radius);
            // Scale is set first so its bounds rebuild happens at (0,0); SetLocation then shifts
            // the box to the copied centre.
            c.Scale = this.scale;
            c.SetLocation(centre_x, centre_y);
            return c;
        }


        public bool ContainsPoint(float x, float y)
        {
            // Compares squared distance with the squared scaled radius, so points exactly on the
            // edge count as inside.
            return Math.Pow(RadiusScaled, 2) >= Math.Pow((centre_x - x), 2) + Math.Pow((centre_y - y), 2);
        }


        public Collision CollidesWith(MEATCircle circle)
        {
            // A cheap box test comes first, then the exact one: radii 5 and 5 with centres 12
            // apart fail at 100 < 144.
            if (!this.BoundingBox.Intersects(circle.BoundingBox))
                return null;

            float d = this.RadiusScaled + circle.RadiusScaled;
            if (d * d < Math.Pow(centre_x - circle.CentreX, 2) + Math.Pow(centre_y - circle.CentreY, 2))
                return null;

            dbc.MoveOrigin(this.centre_x, this.centre_y);
            dbc.MoveEndPoint(circle.CentreX, circle.CentreY);



            float t_x, t_y, c_x, c_y;

            float[] normalized = dbc.Normalized;
            // Whichever way Normalized points, these sign checks make t's x point from the other
            // centre toward this one and make c the exact opposite; equal x takes the second
            // branch and gives t a non-negative x.
            if (this.centre_x < circle.CentreX)
            {
                if (normalized[0] < 0)
                {
                    t_x = normalized[0];
                    t_y = normalized[1];

                    c_x = -normalized[0];
                    c_y = -normalized[1];
                }
                else
                {
                    t_x = -normalized[0];
                    t_y = -normalized[1];

                    c_x = normalized[0];
                    c_y = normalized[1];
                }
            }
            else
            {
                if (normalized[0] > 0)
                {
                    t_x = normalized[0];
                    t_y = normalized[1];

                    c_x = -normalized[0];
                    c_y = -normalized[1];
                }
                else
                {
                    t_x = -normalized[0];
                    t_y = -normalized[1];

                    c_x = normalized[0];
                    c_y = normalized[1];
                }
            }



            // The depth is how far the circles overlap: radii 5 and 5 with centres 8 apart give 2.
            return new Collision(Math.Abs(dbc.Length - (RadiusScaled + circle.RadiusScaled)),
                    t_x, t_y, this, c_x, c_y, circle);
        }


        public Collision CollidesWith(MEATPolygon polygon)
        {
            return polygon.CollidesWith(this);
        }


        private void CalculateBounds()
        {
            bounds[0] = centre_x - radius * scale;
            bounds[1] = centre_y - radius * scale;
            bounds[2] = bounds[3] = radius * scale * 2;
        }


        public void SetLocation(float x, float y)
        {
            // Shifts the box by the move delta instead of rebuilding it, so its size is kept.
            if (x == centre_x && y == centre_y)
                return;

            bounds[0] -= this.centre_x;
            bounds[1] -= this.centre_y;

            this.centre_x = x;
            this.centre_y = y;

            bounds[0] += this.centre_x;
            bounds[1] += this.centre_y;
        }


        public float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                radius = value;
                CalculateBounds();
            }
        }


        public float RadiusScaled
        {
            get
            {
                return radius * scale;
            }
        }


        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                CalculateBounds();
            }
        }


        public float CentreX
        {
            get
            {
                return centre_x;
            }
        }

        public float CentreY
        {
            get
            {
                return centre_y;
            }
        }


        public void Draw(Graphics g, float h, float v)
        {
            // The centre offset by h and v and the scaled radius are each rounded through
            // Movie.Round.
            g.DrawCircle(Movie.Round(this.centre_x + h), Movie.Round(this.centre_y + v), Movie.Round(this.RadiusScaled));
        }


        public static MEATCircle point = new MEATCircle(0);

        public MEATRectangle BoundingBox
        {
            get
            {
                return bounds;
            }
        }

    }
}
