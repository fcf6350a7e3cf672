using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Shooter
{
    /// <summary>
    /// A component carried by a Ship; its weight is added to the ship's mass.
    /// </summary>
    public class ShipPart
    {
        float mWeight;
        public float Weight
        {
            get { return mWeight; }
            set { mWeight = value; }
        }

        protected Ship mOwner;

        public ShipPart(float weight, Ship owner)
        {
            mWeight = weight;
            mOwner = owner;
        }
    }
}
