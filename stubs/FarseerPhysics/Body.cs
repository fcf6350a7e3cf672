// A stand-in for the Farseer Physics library: a small rigid body with one circle or box shape,
// only the members the game calls.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Dynamic,
    }

    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        Cat6 = 32,
        Cat7 = 64,
        All = int.MaxValue,
    }

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contacts.Contact contact);
    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    /// <summary>
    /// The shape a body touches others with: a circle (Radius) or an axis-aligned box (HalfSize).
    /// </summary>
    public class Fixture
    {
        public Body Body { get; private set; }
        internal float Radius;
        internal Vector2 HalfSize;

        internal Fixture(Body body, float radius, Vector2 halfSize)
        {
            Body = body;
            Radius = radius;
            HalfSize = halfSize;
        }
    }

    public class Body
    {
        internal readonly World World;
        internal Fixture Fixture;
        internal float Inertia;
        Vector2 mForce;
        float mTorque;

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }
        public BodyType BodyType { get; set; }
        public Category CollisionCategories { get; set; }
        public Category CollidesWith { get; set; }
        public object UserData { get; set; }

        public event OnCollisionEventHandler OnCollision;
        public event OnSeparationEventHandler OnSeparation;

        public Body(World world, Vector2 position)
        {
            World = world;
            Position = position;
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
            world.AddBody(this);
        }

        public float Mass { get; set; }

        /// <summary>
        /// All shapes are centred on the body's position.
        /// </summary>
        public Vector2 WorldCenter
        {
            get { return Position; }
        }

        internal float InverseMass
        {
            get { return BodyType == BodyType.Dynamic && Mass > 0 ? 1f / Mass : 0f; }
        }

        public void ApplyForce(Vector2 force)
        {
            mForce += force;
        }

        public void ApplyTorque(float torque)
        {
            mTorque += torque;
        }

        /// <summary>
        /// Semi-implicit Euler: gravity and the forces change the velocity, damping slows it, then
        /// it moves the body. The forces are used up.
        /// </summary>
        internal void Integrate(float dt, Vector2 gravity)
        {
            if (BodyType == BodyType.Dynamic)
            {
                LinearVelocity = (LinearVelocity + (gravity + mForce * InverseMass) * dt) / (1f + dt * LinearDamping);
                float inverseInertia = Inertia > 0 ? 1f / Inertia : 0f;
                AngularVelocity = (AngularVelocity + mTorque * dt * inverseInertia) / (1f + dt * AngularDamping);
                Position += LinearVelocity * dt;
                Rotation += AngularVelocity * dt;
            }
            mForce = Vector2.Zero;
            mTorque = 0f;
        }

        /// <summary>
        /// Calls every OnCollision handler with this body's fixture first; true only when all agree.
        /// </summary>
        internal bool CallOnCollision(Fixture other, Contacts.Contact contact)
        {
            bool solid = true;
            if (OnCollision != null)
            {
                foreach (OnCollisionEventHandler handler in OnCollision.GetInvocationList())
                {
                    solid &= handler(Fixture, other, contact);
                }
            }
            return solid;
        }

        internal void CallOnSeparation(Fixture other)
        {
            if (OnSeparation != null)
            {
                OnSeparation(Fixture, other);
            }
        }
    }
}
