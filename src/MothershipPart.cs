/*
 * Spinning circular debris that a player drags and a mothership absorbs. Its body is in Cat7 and
 * collides with Cat1 and Cat6. The collision handler records a touching player, and Update turns
 * that into a pull force and then forgets it. On touching a mothership, the part grows the
 * mothership, destroys itself and reports the collection to the player.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework.Content;

namespace Shooter
{
    public class MothershipPart : Entity
    {
       /// <summary>
       /// Set by the collision handler and cleared in every Update, so a pull happens only in an
       /// Update after a player contact was reported.
       /// </summary>
       private Player mPulledByPlayer;

        public MothershipPart(Vector2 position, World world) : base(position)
        {
            Scale = 1f;
            mBody = BodyFactory.CreateCircle(world, 2.5f, 1f, position);
            mBody.LinearDamping = 1f;
            mBody.AngularDamping = 0f;
            mBody.BodyType = BodyType.Dynamic;
            mBody.CollisionCategories = Category.Cat7;
            mBody.CollidesWith = (Category.Cat1 |
                                    Category.Cat6);
            mBody.OnCollision += new OnCollisionEventHandler(mBody_OnCollision);
            mBody.UserData = this;

            // With AngularDamping 0, damping does not slow this starting spin.
            mBody.ApplyTorque(200f);
        }

        public override void LoadContent(ContentManager Content)
        {
            mTexture = Content.Load<Texture2D>("MothershipPart");
        }

        /// <summary>
        /// Every branch returns false, so contacts with this part never produce a physical
        /// response. Each absorbed part adds 0.25 to the mothership's Scale; for example, 1.0
        /// becomes 1.25.
        /// </summary>
        private bool mBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            Player player = fixtureB.Body.UserData as Player;
            if(player != null)
            {
                mPulledByPlayer = player;
                mPulledByPlayer.PullingPart = this;
                return false;

            }

            Mothership mothership = fixtureB.Body.UserData as Mothership;

            if (mothership != null)
            {
                mothership.Scale += 0.25f;
                Destroy();
                Universe.GetInstance().Player.CollectedMothershipPart();
                return false;
            }

            return false;
        }

        public override void Update(GameTime delta)
        {
            if(mPulledByPlayer != null)
            {
                Vector2 direction = mPulledByPlayer.Position - mPosition;
                // Normalizing makes the force 10 whatever the distance to the player.
                direction.Normalize();
                mBody.ApplyForce(direction * 10f);
            }

            mPulledByPlayer = null;


            base.Update(delta);
        }

        public override void Draw(GameTime delta, SpriteBatch batch)
        {
            // With a destination rectangle, origin is given in texture pixels. The texture's
            // center therefore lands on mPosition and the sprite is centered there.
            Rectangle destination = new Rectangle
                                       { X = (int)mPosition.X, 
                                        Y = (int) mPosition.Y,
                                        Width = (int)(mTexture.Width * mScale),
                                        Height = (int) (mTexture.Height * mScale) };

            Rectangle source = new Rectangle(0, 0, mTexture.Width, mTexture.Height);

            Vector2 origin = new Vector2(mTexture.Width / 2f, mTexture.Height / 2f);

            SpriteEffects spriteEffect = SpriteEffects.None;

            float depth = 1.0f;

            float rotation = mBody.Rotation;

            batch.Draw(mTexture, destination, source, mColor, rotation, origin, spriteEffect, depth);
        }
    }
}
