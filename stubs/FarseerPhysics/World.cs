// A stand-in for the Farseer Physics library: a world that moves its bodies and reports and
// resolves their contacts, only the members the game calls.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        readonly List<Body> mBodies = new List<Body>();
        readonly Dictionary<(Body, Body), Contact> mContacts = new Dictionary<(Body, Body), Contact>();

        readonly Vector2 mGravity;

        public World(Vector2 gravity)
        {
            mGravity = gravity;
        }

        internal void AddBody(Body body)
        {
            mBodies.Add(body);
        }

        public void RemoveBody(Body body)
        {
            mBodies.Remove(body);
            foreach ((Body, Body) key in mContacts.Keys.Where(k => k.Item1 == body || k.Item2 == body).ToList())
            {
                mContacts.Remove(key);
            }
        }

        /// <summary>
        /// Moves the bodies, then finds the pairs that overlap. A pair's handlers run when it begins
        /// to overlap, and again on each step after while one of them refused it; an accepted pair
        /// is kept apart. Bodies that handlers create take part from the next step.
        /// </summary>
        public void Step(float dt)
        {
            Body[] bodies = mBodies.ToArray();
            foreach (Body body in bodies)
            {
                body.Integrate(dt, mGravity);
            }

            for (int i = 0; i < bodies.Length; i++)
            {
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    if (!CanMeet(a, b))
                    {
                        continue;
                    }
                    Contact contact;
                    bool wasTouching = mContacts.TryGetValue((a, b), out contact);
                    Vector2 normal;
                    float depth;
                    if (!Contact.Overlap(a, b, out normal, out depth))
                    {
                        if (wasTouching)
                        {
                            mContacts.Remove((a, b));
                            a.CallOnSeparation(b.Fixture);
                            b.CallOnSeparation(a.Fixture);
                        }
                        continue;
                    }
                    if (!wasTouching)
                    {
                        contact = new Contact();
                        mContacts[(a, b)] = contact;
                    }
                    contact.Normal = normal;
                    contact.Depth = depth;
                    if (!contact.Solid)
                    {
                        bool acceptedByA = a.CallOnCollision(b.Fixture, contact);
                        contact.Solid = b.CallOnCollision(a.Fixture, contact) && acceptedByA;
                    }
                    if (contact.Solid)
                    {
                        contact.Resolve(a, b);
                    }
                }
            }
        }

        static bool CanMeet(Body a, Body b)
        {
            return a.Fixture != null && b.Fixture != null
                && (a.BodyType == BodyType.Dynamic || b.BodyType == BodyType.Dynamic)
                && (a.CollisionCategories & b.CollidesWith) != 0
                && (b.CollisionCategories & a.CollidesWith) != 0;
        }
    }
}
