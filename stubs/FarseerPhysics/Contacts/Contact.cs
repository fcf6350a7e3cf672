// A stand-in for the Farseer Physics library: the contact between two overlapping bodies.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        /// <summary>From the first body towards the second.</summary>
        internal Vector2 Normal;
        internal float Depth;
        /// <summary>Every handler accepted the contact, so the bodies are kept apart.</summary>
        internal bool Solid;

        /// <summary>
        /// Pushes the bodies apart in proportion to their inverse masses and takes away the speed
        /// with which they close along the normal.
        /// </summary>
        internal void Resolve(Body a, Body b)
        {
            float inverseMassSum = a.InverseMass + b.InverseMass;
            if (inverseMassSum == 0)
            {
                return;
            }
            Vector2 correction = Normal * (Depth / inverseMassSum);
            a.Position -= correction * a.InverseMass;
            b.Position += correction * b.InverseMass;

            float closing = Vector2.Dot(b.LinearVelocity - a.LinearVelocity, Normal);
            if (closing < 0)
            {
                Vector2 impulse = Normal * (-closing / inverseMassSum);
                a.LinearVelocity -= impulse * a.InverseMass;
                b.LinearVelocity += impulse * b.InverseMass;
            }
        }

        internal static bool Overlap(Body a, Body b, out Vector2 normal, out float depth)
        {
            Fixture fa = a.Fixture, fb = b.Fixture;
            if (fa.Radius > 0 && fb.Radius > 0)
            {
                return Circles(b.Position - a.Position, fa.Radius + fb.Radius, out normal, out depth);
            }
            if (fa.Radius > 0)
            {
                bool overlap = BoxCircle(b.Position, fb.HalfSize, a.Position, fa.Radius, out normal, out depth);
                normal = -normal;
                return overlap;
            }
            if (fb.Radius > 0)
            {
                return BoxCircle(a.Position, fa.HalfSize, b.Position, fb.Radius, out normal, out depth);
            }
            return Boxes(b.Position - a.Position, fa.HalfSize + fb.HalfSize, out normal, out depth);
        }

        static bool Circles(Vector2 offset, float reach, out Vector2 normal, out float depth)
        {
            float distance = offset.Length();
            normal = distance > 0 ? offset / distance : Vector2.UnitX;
            depth = reach - distance;
            return depth > 0;
        }

        /// <summary>
        /// The normal points from the box to the circle.
        /// </summary>
        static bool BoxCircle(Vector2 boxCenter, Vector2 halfSize, Vector2 circleCenter, float radius, out Vector2 normal, out float depth)
        {
            Vector2 offset = circleCenter - boxCenter;
            Vector2 closest = Vector2.Clamp(offset, -halfSize, halfSize);
            if (closest != offset)
            {
                return Circles(offset - closest, radius, out normal, out depth);
            }
            // The centre is inside the box: leave by the nearest face.
            Boxes(offset, halfSize, out normal, out depth);
            depth += radius;
            return true;
        }

        static bool Boxes(Vector2 offset, Vector2 reach, out Vector2 normal, out float depth)
        {
            float overlapX = reach.X - Math.Abs(offset.X);
            float overlapY = reach.Y - Math.Abs(offset.Y);
            if (overlapX < overlapY)
            {
                normal = new Vector2(offset.X < 0 ? -1 : 1, 0);
                depth = overlapX;
            }
            else
            {
                normal = new Vector2(0, offset.Y < 0 ? -1 : 1);
                depth = overlapY;
            }
            return overlapX > 0 && overlapY > 0;
        }
    }
}
