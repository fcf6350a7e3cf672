/*
 * Base for the game's physics-backed objects. Each one holds a Farseer body, copies the body's
 * position into render space (64 pixels per physics unit) in Update, and draws its texture
 * centered there, rotated to face Direction. Removal goes to the Universe singleton through
 * Destroy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerPhysics.Dynamics;

namespace Shooter
{
    public abstract class Entity
    {

        protected Texture2D mTexture;
        protected Vector2 mPosition;
        protected Body mBody;
        protected Vector2 mDirection;
        protected Color mColor;
        internal bool mAlive = true;
        protected float mScale = 1.0f;

        public Entity(Vector2 position)
        {
            mPosition = position * 64; // convert to render space.
            mDirection = Vector2.UnitX;
            mColor = Color.White;
        }

        public abstract void LoadContent(ContentManager Content);
        public static Random mRandom = new Random();

        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        public bool Alive { get { return mAlive; } }
        public Body Body { get { return mBody; } }

        public Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public Vector2 Direction
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        public virtual void Update(GameTime delta)
        {
            // Render position follows the physics body each frame; for example, a body at (1.5, 2)
            // draws at (96, 128). Subclasses must create mBody before Update runs.
            mPosition = mBody.Position * 64;
        }

        protected Vector2 rotateVector(Vector2 vect, float radians)
        {
            Vector2 result = Vector2.Zero;

            // This is the standard counterclockwise 2D rotation: rotating (1, 0) by pi/2 gives (0,
            // 1), and the vector's length is unchanged.
            result.X = (float)System.Math.Cos(radians) * vect.X - (float)System.Math.Sin(radians) * vect.Y;
            result.Y = (float)System.Math.Sin(radians) * vect.X + (float)System.Math.Cos(radians) * vect.Y;

            return result;
        }

        public virtual void Draw(GameTime delta, SpriteBatch batch)
        {
            Rectangle destinationRect = new Rectangle(
                (int)mPosition.X,
                (int)mPosition.Y,
                (int)(mTexture.Width * mScale),
                (int)(mTexture.Height * mScale)
                );

            Rectangle sourceRect = new Rectangle(0, 0, mTexture.Width, mTexture.Height);

            // The origin is the texture's center in source pixels, so the sprite is centered on
            // mPosition and rotates about that point rather than about its corner.
            Vector2 origin = new Vector2(mTexture.Width / 2.0f, mTexture.Height / 2.0f);

            SpriteEffects effects = SpriteEffects.None;

            float depth = 1.0f;

            // Atan2 turns Direction into an angle; a direction of (0, 1) gives pi/2.
            float orientation = (float)System.Math.Atan2(mDirection.Y, mDirection.X);

            batch.Draw(
                mTexture,
                destinationRect,
                sourceRect,
                mColor,
                orientation,
                origin,
                effects,
                depth);
        }

        public void Destroy()
        {
            Universe.GetInstance().Destroy(this);
        }

    }
}
