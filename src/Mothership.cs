using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace Shooter
{
    /// <summary>
    /// The home base: a static disc that the player docks in and mothership parts are pulled into.
    /// Its sprite grows with Scale as parts are delivered.
    /// </summary>
    public class Mothership : Entity
    {
        public Mothership(Vector2 position, World world) : base(position)
        {
            mBody = BodyFactory.CreateCircle(world, 3f, 1f, position);
            mBody.CollisionCategories = Category.Cat6;
            mBody.CollidesWith = Category.Cat1 | Category.Cat7;
            mBody.UserData = this;
        }

        public override void LoadContent(ContentManager Content)
        {
            mTexture = Content.Load<Texture2D>("Mothership");
        }
    }
}
