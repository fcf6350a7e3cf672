/*
 * A homing bullet that starts out Traveling, scanning each frame for the nearest ship within 300
 * render units whose runtime type differs from its owner's. Once it finds one, it switches to
 * Seeking and steers its velocity toward that ship at a fixed angular rate. ChangeState runs the
 * current state's End hook before storing the new state, and the new state's Begin hook after.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Shooter
{
    public class Missile : Bullet
    {
		public enum EMissileState
		{
			Traveling,
			Seeking,
		}

		protected EMissileState mCurrentState;
		/// <summary>
		/// How near, in render units, a traveling missile finds a target.
		/// </summary>
		protected const float SEEKING_DIST = 300.0f;
		protected Ship mCurrentTarget;
		float mRotationRate;

		public Missile(Vector2 position, Vector2 direction, World world, Entity owner, int strength, float rotationrate = 1.8f) : base(position, direction, world, owner, strength)
        {
			mDamage = 1;
			mColor = Color.Orange;
			mRotationRate = rotationrate;
			// The base constructor already applied force along the raw direction; only the
			// direction used for drawing is normalized here.
			mDirection = Vector2.Normalize(direction);

			ChangeState(EMissileState.Traveling);
        }

        public override void LoadContent(ContentManager content)
        {
            mTexture = content.Load<Texture2D>("Rocket");
        }

		public void ChangeState(EMissileState newState)
		{
			if (newState != mCurrentState)
			{
				EMissileState oldState = mCurrentState;
				EndState(newState);
				mCurrentState = newState;
				BeginState(oldState);
				
			}
		}
		
		protected void BeginState(EMissileState oldState)
		{
			switch (mCurrentState)
			{
				
				case EMissileState.Seeking:
					BeginStateSeeking(oldState);
					break;
				case EMissileState.Traveling:
					BeginStateTraveling(oldState);
					break;
			}
		}
		
		void BeginStateTraveling(EMissileState oldState)
		{
		}
		
		void BeginStateSeeking(EMissileState oldState)
		{
		}

		protected void EndState(EMissileState newState)
		{
			switch (mCurrentState)
			{
				case EMissileState.Seeking:
					EndStateSeeking(newState);
					break;
					
				case EMissileState.Traveling:
					EndStateTraveling(newState);
					break;
			}
		}
		
		void EndStateTraveling(EMissileState newState)
		{
		}
		
		void EndStateSeeking(EMissileState newState)
		{
		}

		public override void Update (GameTime delta)
		{
			base.Update(delta);
			switch(mCurrentState)
			{
				case EMissileState.Traveling:
				UpdateTraveling(delta);
				break;
				case EMissileState.Seeking:
				UpdateSeeking(delta);
				break;
			}
		}

		void UpdateSeeking(GameTime delta)
		{
			// Both positions are in render space. When the missile sits exactly on the target, the
			// zero vector is kept as it is, because normalizing it would divide by zero.
			Vector2 targetDirection = mCurrentTarget.Position - mPosition;
			if (targetDirection.LengthSquared() > 0.0f) {
				targetDirection.Normalize();
			}
			mDirection = targetDirection;

			Vector2 rightvector = rotateVector(mBody.LinearVelocity, (float)(System.Math.PI / 2.0f));
			Vector2 leftvector = rotateVector(mBody.LinearVelocity, -(float)(System.Math.PI / 2.0f));
			// The velocity turned by +90 and -90 degrees marks each side; whichever of the two
			// points more along the target direction sets the sign of the turn.
			bool bIsRightVector = Vector2.Dot(rightvector, mDirection) > Vector2.Dot(leftvector, mDirection);

			// Rotation keeps the speed unchanged and only turns the heading; at 1.8 rad/s and a
			// 1/60 s frame, the turn is 0.03 rad per frame.
			Vector2 result = rotateVector(mBody.LinearVelocity, mRotationRate * (float)delta.ElapsedGameTime.TotalSeconds * (bIsRightVector ? 1 : -1));
			mBody.LinearVelocity = result;
		}		

		void UpdateTraveling(GameTime delta)
		{
			// The search is limited to SEEKING_DIST, compared squared.
			float closestDisSquared = SEEKING_DIST * SEEKING_DIST;
			Ship closestShip = null;

			List<Ship> ships = Universe.GetInstance().Ships;
			//loops through the ships and finds the closest one of another type than the owner.
			for (int i = 0; i < ships.Count; i++) {
				Ship currShip = ships[i];
				// Comparing exact runtime types means a missile fired by a Player never targets
				// another ship of type Player, and the same holds for every other owner type.
				if(mOwner.GetType() != currShip.GetType()) {
					Vector2 dist = currShip.Position - mPosition;
					float distSquared = dist.LengthSquared();
					if (distSquared < closestDisSquared)
					{
						closestDisSquared = distSquared;
						closestShip = currShip;
					}
				}
			}

			//if the ship is found, set the closest ship to it and start seeking.
			if(closestShip != null) {
				// Only a ship strictly closer than 300 units is chosen; in a tie, the earlier ship
				// in the list is kept.
				mCurrentTarget = closestShip;
				ChangeState(EMissileState.Seeking);
			}
		}
	}
}
