using Microsoft.Xna.Framework;

namespace Shooter
{
    /// <summary>
    /// Pushes its owner's body; ThrusterOutput from 0 to 1 says how much of its strength is used.
    /// </summary>
    public class Engine : ShipPart
    {
        float mStrength;

        float mThrusterOutput;
        public float ThrusterOutput
        {
            get { return mThrusterOutput; }
            set { mThrusterOutput = value; }
        }

        public Engine(float weight, Ship owner, float strength) : base(weight, owner)
        {
            mStrength = strength;
        }

        public void Thrust(Vector2 direction)
        {
            mOwner.Body.ApplyForce(direction * mStrength * mThrusterOutput);
        }
    }
}
