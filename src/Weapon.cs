/*
 * A ship part that fires projectiles under a cooldown. Fire acts only while mIsCooldowned is true:
 * it clears the flag, starts the refire timer for FireInterval seconds, then plays a sound and
 * spawns a projectile through the overridable hooks. The timer's Elapsed handler makes the weapon
 * ready again.
 */
using Microsoft.Xna.Framework;
using System.Timers;

namespace Shooter
{
    public class Weapon : ShipPart
    {
        protected const float FIRE_OFFSET = 0.5f;

        float mFireInterval;
        public float FireInterval
        {
            get { return mFireInterval; }
            set { mFireInterval = value; }
        }

        protected int mStrength;
        public int Strength
        {
            get { return mStrength; }
            set { mStrength = value; }
        }

        protected int mMetalCost;
        public int MetalCost
        {
            get { return mMetalCost; }
            set { mMetalCost = value; }
        }

        protected Timer mRefireTimer;
        protected bool mIsCooldowned;

        public Weapon(float wieght, Ship owner, float fireInterval, int strength) : base(wieght, owner)
        {
            mRefireTimer = new Timer();
            mRefireTimer.Elapsed += mRefireTimer_elapsed;
            // The weapon starts ready, so the first call to Fire goes through immediately.
            mIsCooldowned = true;
            mFireInterval = fireInterval;
            mStrength = strength;
        }

        public bool CanFire()
        {
            return mIsCooldowned;
        }

        public void Fire()
        {
            if(mIsCooldowned)
            {
                mIsCooldowned = false;
                // FireInterval is in seconds while the timer takes milliseconds, so 0.5 becomes
                // 500. A change to FireInterval takes effect from the next shot.
                mRefireTimer.Interval = mFireInterval * 1000;
                mRefireTimer.Start();
                PlaySound();
                CreateProjectile();
            }
        }

        protected virtual void PlaySound() 
		{ 
		    SoundManager.Instance.GetSoundByName("WeaponFire").Play();
		}

        protected virtual void CreateProjectile()
        {
            // The offset is added in physics space, before render scaling; an owner at (2, 3)
            // facing (1, 0) fires from (2.5, 3).
            Vector2 firePos = mOwner.Body.Position + mOwner.Direction * FIRE_OFFSET;
            Universe.GetInstance().CreateBullet(firePos, mOwner.Direction, mOwner, mStrength);
        }

        void mRefireTimer_elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped before the flag is set, so a shot fired right after keeps its own timer.
            mRefireTimer.Stop();
            mIsCooldowned = true;
        }
    }
}
