/*
 * A single sprite particle that moves by its velocity, spins by its angular velocity and
 * decrements its TTL once per Update call. Its ParticleType decides how Degen changes the color on
 * each call: Death darkens and fades, Engine and Teleport fade while whitening, and Explosion
 * fades while adding red and green. Draw renders it centered on its position at Size scale.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Shooter
{
    public class Particle
    {
        public Texture2D Texture { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public float Angle { get; set; }
        public float AngularVelocity { get; set; }
        private Color mColor;
        public Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }
        public float Size { get; set; }
        /// <summary>
        /// Lifetime counted in Update calls, reduced by one per call.
        /// </summary>
        public int TTL { get; set; }
        /// <summary>
        /// Per-call step for the color channels. Teleport uses twice this step for every channel,
        /// and Explosion uses twice it for red and green.
        /// </summary>
        public byte Degen;
        private ParticleType type;

        public Particle(Texture2D texture, Vector2 position, Vector2 velocity, float angle, float angularVelocity, Color color, float size, int ttl, byte degen, ParticleType type)
        {
            
            Texture = texture;
            Position = position;
            Velocity = velocity;
            Angle = angle;
            AngularVelocity = angularVelocity;
            mColor = color;
            Size = size;
            TTL = ttl;
            Degen = degen;
            this.type = type;
        }

        public void Update()
        {
            TTL -= 1;
            // Velocity is a displacement per call, not per second.
            Position += Velocity;
            Angle += AngularVelocity;

            if (type == ParticleType.Death)
            {
                // Byte operands are promoted to int, so this test sees a negative result rather
                // than a wrapped one. A channel whose remainder is smaller than the step stops
                // there; for example, A 10 with Degen 4 goes 10, 6, 2 and stays at 2.
                if (mColor.A - Degen >= 0)
                {
                    mColor.A -= Degen;
                }
                if (mColor.R - Degen >= 0)
                {
                    mColor.R -= Degen;
                }
                if (mColor.G - Degen >= 0)
                {
                    mColor.G -= Degen;
                }
                if (mColor.B - Degen >= 0)
                {
                    mColor.B -= Degen;
                }
            }

            if (type == ParticleType.Engine)
            {
                if (mColor.A - Degen >= 0)
                {
                    mColor.A -= Degen;
                }
                // The upper-bound checks work the same way at 255; for example, R 250 with Degen
                // 10 stays at 250.
                if (mColor.R + Degen <= 255)
                {
                    mColor.R += Degen;
                }
                if (mColor.G + Degen <= 255)
                {
                    mColor.G += Degen;
                }
                if (mColor.B + Degen <= 255)
                {
                    mColor.B += Degen;
                }
            }

            if (type == ParticleType.Teleport)
            {
                // Teleport moves channels twice as fast; for example, Degen 5 lowers alpha by 10
                // per call.
                if (mColor.A - Degen * 2 >= 0)
                {
                    mColor.A -= (byte)(Degen*2);
                }
                if (mColor.R + Degen * 2 <= 255)
                {
                    mColor.R += (byte)(Degen*2);
                }
                if (mColor.G + Degen * 2 <= 255)
                {
                    mColor.G += (byte)(Degen*2);
                }
                if (mColor.B + Degen * 2 <= 255)
                {
                    mColor.B += (byte)(Degen * 2);
                }
            }

            // Blue is left unchanged, so the color drifts toward yellow as red and green rise.
            if (type == ParticleType.Explosion)
            {
                if (mColor.A - Degen >= 0)
                {
                    mColor.A -= Degen;
                }
                if (mColor.R + Degen*2 <= 255)
                {
                    mColor.R += (byte)(Degen*2);
                }
                if (mColor.G + Degen*2 <= 255)
                {
                    mColor.G += (byte)(Degen*2);
                }
            }

            
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Rectangle source = new Rectangle(0, 0, Texture.Width, Texture.Height);
            // Integer division places the origin at the texture's center, rounded down for odd
            // sizes; for example, a width of 33 gives 16.
            Vector2 origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

            spriteBatch.Draw(Texture, Position, source, Color, Angle, origin, Size, SpriteEffects.None, 0f);
        }
    }
}
