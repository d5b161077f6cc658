/*
 * Names two kinds of Brownian motion, Wobble and Random, to choose between.
 */
using System;
using Microsoft.Xna.Framework;

namespace com.alremex.meat.motion
{
    public enum BrownianMotionType
    {
        Wobble,
        Random
    }
}
