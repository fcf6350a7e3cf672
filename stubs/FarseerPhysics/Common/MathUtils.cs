// A stand-in for the Farseer Physics library: the one maths helper the game calls.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public static class MathUtils
    {
        /// <summary>The signed angle from a to b, in (-PI, PI].</summary>
        public static double VectorAngle(ref Vector2 a, ref Vector2 b)
        {
            double angle = Math.Atan2(b.Y, b.X) - Math.Atan2(a.Y, a.X);
            if (angle > Math.PI)
            {
                angle -= 2 * Math.PI;
            }
            else if (angle <= -Math.PI)
            {
                angle += 2 * Math.PI;
            }
            return angle;
        }
    }
}
