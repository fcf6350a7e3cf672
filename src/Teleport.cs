/*
 * A short-lived particle effect: it emits star particles for about 100 ms, stops emitting while
 * existing particles fade, then destroys itself about 2 s later. A System.Timers timer drives both
 * steps from a pool thread, and Update passes the mSpawnNew flag to the particle engine to switch
 * emission on or off.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using System.Timers;

namespace Shooter
{
    class Teleport : Entity
    {
        // Objects
        private ParticleEngine mParticleEngine;
        private Timer mTimer;

        // Properties
        private bool mSpawnNew = true;

        // Methods
        public Teleport(Vector2 position, World world) : base(position)
        {
            Position = position;

            // A physics body at the spawn point, with no fixtures added.
            mBody = BodyFactory.CreateBody(world, position);

            mTimer = new Timer(100);
            mTimer.Elapsed += new ElapsedEventHandler(mTimer_Elapsed);
            mTimer.Start();
        }

        /// <summary>
        /// The first tick stops emission and stretches the interval. The second tick stops the timer
        /// and destroys the entity.
        /// </summary>
        void mTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (mSpawnNew)
            {
                mSpawnNew = false;
                mTimer.Interval = 2000;
            }
            else
            {
                mTimer.Stop();
                Destroy();
            }
        }

        public override void LoadContent(ContentManager Content)
        {
            List<Texture2D> particles = new List<Texture2D>();
            particles.Add(Content.Load<Texture2D>("star"));
            mParticleEngine = new ParticleEngine(particles, new Vector2(), 5, 5, ParticleType.Teleport);
        }

        public override void Update(GameTime delta)
        {
            base.Update(delta);

            mParticleEngine.EmitterLocation = Position;
            mParticleEngine.Update(mSpawnNew);
        }

        public override void Draw(GameTime delta, SpriteBatch batch)
        {
            // Only the particles are drawn; the entity has no sprite of its own.
            mParticleEngine.Draw(batch);
        }
    }
}
