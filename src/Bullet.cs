/*
 * Creates a small dynamic projectile that one push at construction carries until it hits a ship or
 * its 1.5-second timer calls Destroy; a ship hit applies Damage first.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;

namespace Shooter
{
    public class Bullet : Entity
    {
        System.Timers.Timer mTimer;
        protected int mDamage;

        public Entity Owner { get { return mOwner; } }
        public int Damage { get { return mDamage; } }

        protected Entity mOwner;
        protected float mStrength;
        public Bullet(Vector2 position, Vector2 direction, World world, Entity owner, int strength) : base(position)
        {
            mBody = BodyFactory.CreateRectangle(world, 0.25f, 0.25f, 1.0f, position);
            mBody.BodyType = BodyType.Dynamic;
            mBody.LinearDamping = 0.0f;
            mBody.CollisionCategories = Category.Cat2;
            // Player-owned bullets only collide with Cat3 fixtures, and bullets from every other
            // owner only collide with Cat1.
            mBody.CollidesWith = owner is Player ? Category.Cat3 : Category.Cat1;
            mBody.UserData = this;
            mOwner = owner;
            mColor = owner is Player ? Color.Yellow : Color.White;
            mStrength = strength;

            // This single force of direction times strength is the bullet's only propulsion, and
            // with zero linear damping the body keeps that speed. A direction that is not
            // normalized also scales the push.
            mBody.ApplyForce(direction * strength);
            mBody.OnCollision += mBody_OnCollision;
            
            mTimer = new System.Timers.Timer(1.5 * 1000);
            mTimer.Start();
            mTimer.Elapsed += mTimer_Elapsed;

            mDamage = 1;
        }

        public override void LoadContent(ContentManager content)
        {
            mTexture = content.Load<Texture2D>("circle");
        }

        void mTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            mTimer.Stop();
            Destroy();
        }

        bool mBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if(fixtureB.Body.UserData is Ship) {
                Ship ship = fixtureB.Body.UserData as Ship;
                ship.TakeDamage(Damage);
                Destroy();
                // Returning the ship's Alive flag lets Farseer resolve the contact against a ship
                // that survives, but ignore it if this hit killed the ship.
                return ship.Alive;
            }
            return true;
        }

        public override void Update(GameTime delta)
        {
            base.Update(delta);
        }
    }
}
