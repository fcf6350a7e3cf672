/*
 * Base for ships: it keeps health, god mode and the engine and weapon parts, and shifts body mass
 * by part weights as parts are swapped. TakeDamage lowers health and, at zero or below, asks the
 * overridable Die whether to Destroy the ship. Subclasses use its random unit vector and its metal
 * scattering, which throws an amount out as small pieces.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Shooter
{
    public abstract class Ship : Entity
    {
        private const int MAX_METAL_ON_DEATH = 4;

        // Objects
        private Engine mEngine;
        protected Weapon mWeapon;
        private Weapon mSecondaryWeapon;

        // Properties
        protected int mHealth;
        protected bool mIsGodMode;
        public Weapon SecondaryWeapon
        {
            get { return mSecondaryWeapon; }
            set { mSecondaryWeapon = value; }
        }
        public Engine Engine
        {
            get { return mEngine; }
        }
        public Weapon Weapon
        {
            get { return mWeapon; }
        }
        public bool IsGodMode
        {
            get { return mIsGodMode; }
            set { mIsGodMode = value; }
        }
        public int Health
        {
            get { return mHealth; }
            set { mHealth = value; }
        }

        // Methods

        public Ship(Vector2 position)
            : base(position)
        {
        }

        public void TakeDamage(int Damage)
        {
            if (mIsGodMode) return;

            mHealth -= Damage;
            // Die decides whether Destroy follows; Ship.Die always returns true.
            if (mHealth <= 0 && Die())
            {
                Destroy();
            }
        }
        
        protected virtual bool Die()
        {
            return true;
        }

        public void SetEngine(Engine newEngine)
        {
            SwitchPart(mEngine, newEngine);
            mEngine = newEngine;
        }
        public void SetWeapon(Weapon newWeapon)
        {
            SwitchPart(mWeapon, newWeapon);
            mWeapon = newWeapon;
        }
        public void SetSecondaryWeapon(Weapon newWeapon)
        {
            SwitchPart(mSecondaryWeapon, newWeapon);
            mSecondaryWeapon = newWeapon;
        }

        private void SwitchPart(ShipPart oldPart, ShipPart newPart)
        {
            if (oldPart != null)
            {
                // Mass changes by the weight difference: swapping a part of weight 1 for one of
                // weight 2 adds 1. newPart must not be null, and mBody must already exist.
                mBody.Mass -= oldPart.Weight;
            }
            mBody.Mass += newPart.Weight;
        }

        protected Vector2 RandomNormalizedVector()
        {
            Vector2 RetVec = Vector2.Zero;

            // Each component is uniform in [-1, 1); the zero check avoids normalizing a zero
            // vector.
            RetVec.X = (float)mRandom.NextDouble() * 2 - 1.0f;
            RetVec.Y = (float)mRandom.NextDouble() * 2 - 1.0f;

            if (RetVec.LengthSquared() > 0)
            {
                RetVec.Normalize();
            }

            return RetVec;
        }

        protected void ScatterMetal(int metal, float strength = 2.5f)
        {
            while (metal > 0)
            {
                // The upper bound of Next is exclusive, so pieces hold 1 to 3 units, and with 1 or
                // 2 units left the result is 1. Each piece takes at least one unit, so the loop
                // ends; 5 units go out as, for example, 3, 1 and 1.
                int dropUnits = (int)MathHelper.Clamp(
                    mRandom.Next(1, (int)MathHelper.Min(MAX_METAL_ON_DEATH, metal)), 0, metal);
                metal -= dropUnits;

                Vector2 dir = RandomNormalizedVector() * strength;
                Universe.GetInstance().CreateMetal(mBody.Position, dropUnits, dir);
            }
        }

        

    }
}
