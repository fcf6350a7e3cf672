// A stand-in for the Farseer Physics library: makes bodies with their shape and mass.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        /// <summary>A body with no shape: it moves but never touches anything.</summary>
        public static Body CreateBody(World world, Vector2 position)
        {
            return new Body(world, position);
        }

        public static Body CreateCircle(World world, float radius, float density, Vector2 position)
        {
            Body body = new Body(world, position);
            body.Fixture = new Fixture(body, radius, Vector2.Zero);
            body.Mass = density * MathHelper.Pi * radius * radius;
            body.Inertia = 0.5f * body.Mass * radius * radius;
            return body;
        }

        public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position)
        {
            Body body = new Body(world, position);
            body.Fixture = new Fixture(body, 0f, new Vector2(width, height) / 2);
            body.Mass = density * width * height;
            body.Inertia = body.Mass * (width * width + height * height) / 12f;
            return body;
        }
    }
}
