using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace com.alremex.meat
{
    /// <summary>
    /// A color calculator class that does linear interpolation between to MEATColors.
    /// </summary>
    public class ColorTween
    {
        Tween tween_red;
        Tween tween_green;
        Tween tween_blue;
        Tween tween_alpha;

        // The current output color.
        private MEATColor current;

        /// <summary>
        /// Chaining: when this tween stops, next_tween becomes the proxy of the head (master).
        /// After that, the head forwards Update and every read to the proxy.
        /// </summary>
        private ColorTween next_tween;
        private ColorTween proxy;
        private ColorTween master;

        private ColorTween()
        {
        }

        /// <summary>
        /// Creates a <code>ColorTween</code> instance, which interpolates between two colors using Linear interpolation.
        /// </summary>
        /// <param name="start">The starting color.</param>
        /// <param name="stop">The ending color.</param>
        /// <param name="n_frames">The number of frames to use when calculating next color. Should be the estimated draw frame
        /// rate.</param>
        public ColorTween(MEATColor start, MEATColor stop, int n_frames)
            : this(start, stop, n_frames, Tween.Linear)
        {

        }

        /// <summary>
        /// Creates a <code>ColorTween</code> instance, which interpolates between two colors using one of the predefined
        /// <code>Tween</code> algorithms.
        /// </summary>
        /// <param name="algorithm">The timing mechanism to use when calculating the next color.</param>
        public ColorTween(MEATColor start, MEATColor stop, int n_frames, Tween.TweenAlgorithm algorithm)
        {
            tween_red = new Tween(start[0], stop[0], n_frames, algorithm);
            tween_green = new Tween(start[1], stop[1], n_frames, algorithm);
            tween_blue = new Tween(start[2], stop[2], n_frames, algorithm);
            tween_alpha = new Tween(start[3], stop[3], n_frames, algorithm);

            // Only red reports stop. All four channels share the same frame count and algorithm,
            // so they finish together.
            tween_red.ActionsDelegate = TweenAction;
            this.current = new MEATColor();
        }

        public void TweenAction(Actions action)
        {
            if (action == Actions.Stop)
            {
                ActivateNextTween();
            }
        }

        /// <summary>
        /// Update the position value..
        /// </summary>
        public void Update()
        {
            if (proxy != null)
            {
                proxy.Update();
                return;
            }

            // The next values are computed to advance each channel. The points are thrown away;
            // the color is read later through the Current properties.
            MEATPoint p = new MEATPoint();
            p.X = (float)this.tween_red.NextValue;
            p.Y = (float)this.tween_green.NextValue;
            MEATPoint p1 = new MEATPoint();
            p1.X = (float)this.tween_blue.NextValue;
            p1.Y = (float)this.tween_alpha.NextValue;
        }

        /// <summary>
        /// Gets the updated red value.
        /// </summary>
        public byte CurrentRedValue
        {
            get
            {
                if (proxy != null)
                {
                    return proxy.CurrentRedValue;
                }

                // Rounded and narrowed to byte. Values outside 0 to 255 wrap instead of clamping.
                return (byte)Movie.Round((float)this.tween_red.CurrentValue);
            }
        }

        /// <summary>
        /// Gets the updated green value.
        /// </summary>
        public byte CurrentGreenValue
        {
            get
            {
                if (proxy != null)
                {
                    return proxy.CurrentGreenValue;
                }

                return (byte)Movie.Round((float)this.tween_green.CurrentValue);
            }
        }

        /// <summary>
        /// Gets the updated blue value.
        /// </summary>
        public byte CurrentBlueValue
        {
            get
            {
                if (proxy != null)
                {
                    return proxy.CurrentBlueValue;
                }

                return (byte)Movie.Round((float)this.tween_blue.CurrentValue);
            }
        }

        /// <summary>
        /// Gets the updated alpha value.
        /// </summary>
        public byte CurrentAlphaValue
        {
            get
            {
                if (proxy != null)
                {
                    return proxy.CurrentAlphaValue;
                }

                return (byte)Movie.Round((float)this.tween_alpha.CurrentValue);
            }
        }

        /// <summary>
        /// Gets the updated color.
        /// </summary>
        public MEATColor CurrentColor
        {
            // Returns the same reused instance on every call, so callers that keep it will see it
            // change.
            get
            {
                if (proxy != null)
                {
                    return proxy.CurrentColor;
                }

                this.current[0] = this.CurrentRedValue;
                this.current[1] = this.CurrentGreenValue;
                this.current[2] = this.CurrentBlueValue;
                this.current[3] = this.CurrentAlphaValue;
                return this.current;
            }
        }
        
        public int CurrentFrame
        {
            set
            {
                tween_red.CurrentFrame = value;
                tween_green.CurrentFrame = value;
                tween_blue.CurrentFrame = value;
                tween_alpha.CurrentFrame = value;
            }
                
            get
            {
                // Red acts as the master channel for all the getters; the setters keep the
                // channels in step.
                return tween_red.CurrentFrame;
            }
        }

        public int Duration
        {
            set
            {
                tween_red.Duration = value;
                tween_green.Duration = value;
                tween_blue.Duration = value;
                tween_alpha.Duration = value;
            }

            get
            {
                return tween_red.Duration;
            }
        }

        public int Acceleration
        {
            set
            {
                tween_red.Acceleration = value;
                tween_green.Acceleration = value;
                tween_blue.Acceleration = value;
                tween_alpha.Acceleration = value;
            }

            get
            {
                return tween_red.Acceleration;
            }
        }

        public int MaxIterations
        {
            set
            {
                tween_red.MaxIterations = value;
                tween_green.MaxIterations = value;
                tween_blue.MaxIterations = value;
                tween_alpha.MaxIterations = value;
            }

            get
            {
                return tween_red.MaxIterations;
            }
        }

        /// <summary>
        /// Sets the tween instance to use after this one completes (and mandates that it shouldn't loop, bounce, or random).
        /// </summary>
        /// <param "tween">The tween instance to execute after this one completes.</param>
        public ColorTween NextTween
        {
            get
            {
                return next_tween;
            }
            set
            {
                next_tween = value;
            }
        }

        /// <summary>
        /// Resets the tween to the starting orientation.
        /// </summary>
        public void Reset()
        {
            tween_red.Reset();
            tween_green.Reset();
            tween_blue.Reset();
            tween_alpha.Reset();
        }

        public Actions Action
        {
            set
            {
                tween_red.Action = value;
                tween_green.Action = value;
                tween_blue.Action = value;
                tween_alpha.Action = value;
            }

            get
            {
                return tween_red.Action;
            }
        }

        /// <summary>
        /// Activates the next chained Tween.
        /// </summary>
        /// <returns>The Tween that was activated.</returns>
        private ColorTween ActivateNextTween()
        {
            if (next_tween != null)
            {
                next_tween.Reset();
                // The head tween hands off to the next tween. Chaining back to the master clears
                // the proxy so the head plays itself again. Otherwise the master moves on to the
                // next tween in the chain.
                if (master == null)
                {
                    proxy = next_tween;
                    proxy.master = this;
                }
                else if ((object)this.master == (object)next_tween)
                {
                    this.master.proxy = null;
                }
                else
                {
                    this.master.proxy = next_tween;
                    next_tween.master = this.master;
                }
            }
            
            return next_tween;
        }

        public ColorTween Clone()
        {
            // Only the channel tweens are cloned. The chain links, the proxy and the current color
            // are not carried over. ActionsDelegate is not wired up again here, so chaining
            // depends on what Tween.Clone keeps.
            ColorTween c = new ColorTween();
            c.tween_red = this.tween_red.Clone();
            c.tween_green = this.tween_green.Clone();
            c.tween_blue = this.tween_blue.Clone();
            c.tween_alpha = this.tween_alpha.Clone();
            c.current = new MEATColor();
            return c;
        }
    }
}
