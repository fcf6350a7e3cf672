/*
 * Drives an enemy ship as a small state machine. Update runs the handler for the current state,
 * and ChangeState moves between states by running the old state's end step and then the new
 * state's begin step. While searching, the ship drifts in a random direction that a System.Timers
 * timer re-rolls every 1.5 s on a pool thread. Once the player comes within the search radius, it
 * attacks: it steers at the player at full thrust and fires in range. Player bullets knock metal
 * loose, and death scatters a larger pile and an explosion. The enemy also removes itself when it
 * strays too far from the player.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using System.Timers;

namespace Shooter
{
    public class Enemy : Ship
    {
        /// <summary>
        /// Distance at which a searching enemy notices its target and starts attacking. It is
        /// smaller than ATTACK_RADIUS, so a target that has just been noticed is already in firing
        /// range.
        /// </summary>
        private const float CURRENT_SEARCH_RADIUS = 400.0f;
        private const float ATTACK_RADIUS = 500.0f;
        /// <summary>
        /// Bounds for the random thruster output picked each time the searching enemy re-rolls its
        /// heading; a random value of 0.5 gives Lerp(0.3, 0.65, 0.5) = 0.475.
        /// </summary>
        private const float MIN_SEARCHING_THRUSTER = 0.3f;
        private const float MAX_SEARCHING_THRUSTER = 0.65f;

        /// <summary>
        /// Past this distance from the player the enemy destroys itself. Update compares squared
        /// distances, so the limit it tests against is 64,000,000.
        /// </summary>
        private const float KILL_DISTANCE = 8000.0f;

        // Objects
        private ParticleEngine mParticleEngine;
        /// <summary>
        /// Set to the player on entering Searching and cleared on entering Fleeing. The attacking
        /// and searching updates do nothing while it is null.
        /// </summary>
        private Player mCurrentTarget;
        private Timer mChangeDirectionTimer = new Timer();

        // Properties
        public enum EState { Searching, Attacking, Fleeing, UNKNOWN};
        /// <summary>
        /// Starts as UNKNOWN so that the constructor's ChangeState(Searching) counts as a change
        /// and runs BeginStateSearching; EndState has no case for UNKNOWN.
        /// </summary>
        private EState mCurrentState = EState.UNKNOWN;

        // Methods
        public Enemy(Vector2 position, World world) : base(position)
        {
            mColor = Color.White;
            // Circle of radius 0.5 and density 1. SetEngine and SetWeapon below add part weights
            // to this body's mass, so the body must exist before they run.
            mBody = BodyFactory.CreateCircle(world, 0.5f, 1.0f, position);
            mBody.CollisionCategories = Category.Cat3;
            mBody.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat4;
            mBody.BodyType = BodyType.Dynamic;
            mBody.LinearDamping = 0;
            // Lets collision handlers on other bodies recognize the owner of this body as an
            // Enemy.
            mBody.UserData = this;

            mChangeDirectionTimer.Elapsed += new ElapsedEventHandler(mChangeDirectionTimer_elapsed);

            mBody.OnCollision += new OnCollisionEventHandler(mBody_OnCollision);

            // The engine has to be set before ChangeState, because BeginStateSearching writes
            // Engine.ThrusterOutput.
            SetEngine(new Engine(1.0f, this, 7));
            SetWeapon(new Weapon(1.0f, this, 0.75f, 20));

            ChangeState(EState.Searching);
            Health = 2;
        }

        public override void LoadContent(ContentManager Content)
        {
            mTexture = Content.Load<Texture2D>("Enemy");

            List<Texture2D> particles = new List<Texture2D>();
            particles.Add(Content.Load<Texture2D>("circle"));
            particles.Add(Content.Load<Texture2D>("star"));
            particles.Add(Content.Load<Texture2D>("diamond"));
            mParticleEngine = new ParticleEngine(particles, new Vector2(), 4, 2, ParticleType.Engine);
        }

        /// <summary>
        /// Only bullets owned by a Player knock off metal, two units at low launch strength.
        /// Returning mAlive tells Farseer to keep the contact while the enemy lives and to drop it
        /// once the enemy is dead.
        /// </summary>
        private bool mBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (fixtureB.Body.UserData is Bullet)
            {
                Bullet b = fixtureB.Body.UserData as Bullet;

                if (b.Owner is Player)
                {
                    ScatterMetal(2, 1.0f);
                }
            }

            return mAlive;
        }

        protected override bool Die()
        {
            // Next(20) gives 0 to 19, so the drop ranges from 31 to 69; for example, 50 + 5 - 12 =
            // 43.
            int metal = 50 + mRandom.Next(20) - mRandom.Next(20);
            ScatterMetal(metal, 2.5f);

            Universe.GetInstance().CreateExplosion(mBody.Position);

            // Ship.Die returns true, which lets TakeDamage go on to Destroy the enemy.
            return base.Die();
        }

        public override void Update(GameTime delta)
        {
            base.Update(delta);

            // Update states
            switch (mCurrentState)
            {
                case EState.Attacking:
                    UpdateAttacking(delta);
                    break;
                case EState.Searching:
                    UpdateSearching(delta);
                    break;
                case EState.Fleeing:
                    UpdateFleeing(delta);
                    break;
                default:
                    System.Console.WriteLine("Unknown state");
                    break;
            }

            // Keeps the engine trail 25 units behind the ship, opposite its current heading.
            mParticleEngine.EmitterLocation = Position - mDirection * 25;
            mParticleEngine.Update(true);

            // Squared distances avoid a square root. The test is strict, so an enemy exactly 8,000
            // units away survives.
            float distSqr = (Universe.GetInstance().Player.Position - mPosition).LengthSquared();
            if (distSqr > KILL_DISTANCE * KILL_DISTANCE)
            {
                Destroy();
            }
        }

        public void ChangeState(EState newState)
        {
            // Asking for the current state again is ignored, so the searching timer is not
            // restarted and the heading is not re-rolled.
            if (newState != mCurrentState)
            {
                EState current = mCurrentState;

                // EndState dispatches on mCurrentState, so it must run before the assignment to
                // end the old state. BeginState then dispatches on the new state and receives the
                // old one as its argument.
                EndState(newState);
                mCurrentState = newState;
                BeginState(current);
            }
        }
        protected void BeginState(EState oldState)
        {
            switch (mCurrentState)
            {
                case EState.Attacking:
                    BeginStateAttacking(oldState);
                    break;
                case EState.Fleeing:
                    BeginStateFleeing(oldState);
                    break;
                case EState.Searching:
                    BeginStateSearching(oldState);
                    break;
            }
        }
        protected void EndState(EState newState)
        {
            switch (mCurrentState)
            {
                case EState.Attacking:
                    EndStateAttacking(newState);
                    break;
                case EState.Fleeing:
                    EndStateFleeing(newState);
                    break;
                case EState.Searching:
                    EndStateSearching(newState);
                    break;
            }
        }

        protected void UpdateAttacking(GameTime delta)
        {
            if (mCurrentTarget == null)
            {
                return;
            }

            // The heading points straight at the target. The length check skips Normalize when
            // both positions coincide, which would otherwise divide by zero.
            mDirection = mCurrentTarget.Position - mPosition;
            if (mDirection.LengthSquared() > 0)
            {
                mDirection.Normalize();
            }
            Engine.Thrust(mDirection);

            float distSqr = (mCurrentTarget.Position - mPosition).LengthSquared();
            // The enemy fires within ATTACK_RADIUS, but not while the target is frozen.
            if (distSqr < ATTACK_RADIUS * ATTACK_RADIUS && !mCurrentTarget.Frozen)
            {
                Weapon.Fire();
            }
        }
        protected void UpdateSearching(GameTime delta)
        {
            if (mCurrentTarget == null)
            {
                return;
            }

            // At 350 units, 122,500 < 160,000, so the enemy switches to attacking. At 450 units,
            // 202,500 is not below the limit, so it keeps drifting.
            float distSqr = (mCurrentTarget.Position - mPosition).LengthSquared();
            if (distSqr < CURRENT_SEARCH_RADIUS * CURRENT_SEARCH_RADIUS)
            {
                ChangeState(EState.Attacking);
                // Returns so that this frame does not thrust along the old random heading after
                // the switch.
                return;
            }
            Engine.Thrust(mDirection);
        }
        protected void UpdateFleeing(GameTime delta)
        {
        }

        protected void BeginStateAttacking(EState prevState)
        {
            // Full thrust, replacing the reduced output chosen while searching.
            Engine.ThrusterOutput = 1.0f;
        }
        protected void BeginStateSearching(EState prevState)
        {
            // Random heading and thrust; the timer repeats this same roll every 1,500 ms while the
            // state lasts.
            mDirection = RandomNormalizedVector();
            Engine.ThrusterOutput = MathHelper.Lerp(MIN_SEARCHING_THRUSTER, MAX_SEARCHING_THRUSTER, (float)mRandom.NextDouble());
            mCurrentTarget = Universe.GetInstance().Player;
            mChangeDirectionTimer.Interval = 1500.0f;
            mChangeDirectionTimer.Start();
        }
        protected void BeginStateFleeing(EState prevState)
        {
            mCurrentTarget = null;
        }

        protected void EndStateAttacking(EState nextState)
        {

        }
        protected void EndStateSearching(EState nextState)
        {
            // Stops heading changes once the enemy leaves Searching. The timer handler checks the
            // state as well, because a tick can already be under way on another thread.
            mChangeDirectionTimer.Stop();
        }
        protected void EndStateFleeing(EState nextState)
        {
        }

        /// <summary>
        /// Runs on a timer thread every 1.5 s while searching and changes direction and thrust
        /// outside of Update. A tick that comes once the enemy is dead or no longer searching
        /// stops the timer instead.
        /// </summary>
        void mChangeDirectionTimer_elapsed(object sender, ElapsedEventArgs e)
        {
            if (!mAlive || mCurrentState != EState.Searching)
            {
                mChangeDirectionTimer.Stop();
                return;
            }
            mDirection = RandomNormalizedVector();
            Engine.ThrusterOutput = MathHelper.Lerp(MIN_SEARCHING_THRUSTER, MAX_SEARCHING_THRUSTER, (float)mRandom.NextDouble());
        }

        public override void Draw(GameTime delta, SpriteBatch spriteBatch)
        {
            // The trail is submitted to the batch before the hull that base.Draw draws.
            mParticleEngine.Draw(spriteBatch);
            base.Draw(delta, spriteBatch);
        }
    }
}
