/*
 * Plays a short explosion at a point. Loading content plays the sound and builds a particle
 * engine; Update grows a ring sprite and emits particles from the position; Draw renders both. A
 * System.Timers.Timer ends emission and later destroys the entity. The mSpawnNew flag that the
 * timer clears is read by Update on the game loop thread.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Timers;

namespace Shooter
{
    class Explosion : Entity
    {
        ParticleEngine mParticleEngine;
        Timer mTimer;
        Texture2D mExplosionRing;
        float mExplosionScale;
        /// <summary>
        /// True while new particles are emitted; the first timer tick clears it.
        /// </summary>
        bool mSpawnNew = true;

        public Explosion(Vector2 position, World world)
            : base(position)
        {
            Position = position;
            // No fixture is attached to this body here, so it takes part in no collisions.
            mBody = BodyFactory.CreateBody(world, position);
            mTimer = new Timer(200);
            mTimer.Elapsed += new ElapsedEventHandler(mTimer_Elapsed);
            mTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. The first tick stops emission and re-arms for 1000 ms, and
        /// the second tick stops the timer and destroys, about 1.2 s in total.
        /// </summary>
        void mTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (mSpawnNew)
            {
                mSpawnNew = false;
                mTimer.Interval = 1000;
            }
            else
            {
                mTimer.Stop();
                Destroy();
            }
        }

        #region LoadContent
        public override void LoadContent(ContentManager Content)
        {
            List<Texture2D> textures = new List<Texture2D>();
            textures.Add(Content.Load<Texture2D>("circle"));
            textures.Add(Content.Load<Texture2D>("star"));
            textures.Add(Content.Load<Texture2D>("diamond"));
            mExplosionRing = Content.Load<Texture2D>("ExplosionRing");
            mParticleEngine = new ParticleEngine(textures, new Vector2(), 5, 3, ParticleType.Explosion);
            // The sound starts when content is loaded, not when the object is constructed.
            SoundManager.Instance.GetSoundByName("Explosion").Play();
        }
        #endregion

        #region Update
        public override void Update(GameTime delta)
        {
            base.Update(delta);
            // The ring grows by its own size each second.
            mExplosionScale += (float)delta.ElapsedGameTime.TotalSeconds;
            mParticleEngine.EmitterLocation = Position;
            // Passing false after the first tick stops new particles, while existing ones keep
            // updating.
            mParticleEngine.Update(mSpawnNew);
        }
        #endregion

        #region Draw
        public override void Draw(GameTime delta, SpriteBatch batch)
        {
            // Origin (64, 64) is the texture point placed on mPosition. mExplosionScale starts at
            // the float default 0, so 0.5 s in, the ring is drawn at half size.
            batch.Draw(mExplosionRing, mPosition, null, mColor, 0f, new Vector2(64, 64), mExplosionScale, SpriteEffects.None, 1f);
            mParticleEngine.Draw(batch);
        }
        #endregion

    }
}
