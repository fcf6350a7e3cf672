/*
 * A Weapon that fires homing missiles instead of bullets. It spawns them half a physics unit ahead
 * of the owner and passes its public RotationRate, so each launcher sets how fast its missiles
 * turn.
 */
using Microsoft.Xna.Framework;

namespace Shooter
{
	public class MissileLauncher : Weapon
	{
		public float RotationRate = 1.8f;
        public MissileLauncher(float wieght, Ship owner, float fireInterval, int strength) : base (wieght, owner, fireInterval, strength)
        {
			mMetalCost = 20;
        }

        protected override void CreateProjectile()
        {
            Vector2 firePos = mOwner.Body.Position + mOwner.Direction * FIRE_OFFSET;
			Universe.GetInstance().CreateMissile(firePos, mOwner.Direction, mOwner, mStrength, RotationRate);
        }

        protected override void PlaySound() { SoundManager.Instance.GetSoundByName("MissileFired").Play(); }
	}
}
