/*
 * A collectible metal pickup: a small dynamic circle sized by its Amount, launched by an initial
 * force and slowed by damping. After ten seconds a timer starts a 1.5-second fade, which Update
 * advances frame by frame and which ends in Destroy. Touching a Player destroys the pickup at
 * once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;

namespace Shooter
{
	public class Metal : Entity
	{
		int mAmount;
		bool mIsGettingBeamed;
		public bool IsGettingBeamed {
			get {
				return mIsGettingBeamed;
			}
			set {
				mIsGettingBeamed = value;
			}
		}
		public int Amount { get { return mAmount; } }
		System.Timers.Timer mTimer;
		float mFadeOutTime = 1.5f;
		float mFadeOutCountdown;
		/// <summary>
		/// This flag is written by the timer's Elapsed handler, which System.Timers.Timer raises on
		/// a thread-pool thread, and it is read in Update.
		/// </summary>
		volatile bool mIsFadingOut;
		Color mOriginalColor;

		public Metal(Vector2 position, World world, int amount, Vector2 force) : base(position)
		{
			mPosition = position;
			mAmount = amount;
			Scale = 0.8f;
			// Scale grows by 0.2 per unit, so an amount of 3 gives a scale of 1.4 and a body
			// radius of 0.05 times 1.4, which is 0.07.
			Scale += amount * 0.2f;
			mBody = BodyFactory.CreateCircle(world, 0.05f * Scale, 1.0f, position);
			mBody.CollisionCategories = Category.Cat4;
			mBody.CollidesWith = Category.Cat1
				| Category.Cat3
				| Category.Cat4
				| Category.Cat5;
			mBody.BodyType = BodyType.Dynamic;
			mBody.LinearDamping = 1.0f;

			mBody.UserData = this;
			mBody.ApplyForce(force);
			mBody.OnCollision += new OnCollisionEventHandler(mBody_OnCollision);

			mTimer = new System.Timers.Timer(10000.0);
			mTimer.Start();
			mTimer.Elapsed += mTimer_Elapsed;

			mColor = mOriginalColor = Color.White;
		}

		void mTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			mTimer.Stop();
			mFadeOutCountdown = mFadeOutTime;
			mIsFadingOut = true;
		}

		public override void LoadContent(ContentManager Content)
		{
			mTexture = Content.Load<Texture2D>("metal");
		}

		public override void Update (GameTime delta)
		{
			base.Update(delta);
			if (mIsFadingOut) {
				// Each channel scales by the fraction of fade time left; with 0.75 s left of 1.5,
				// white drops to 127 in every channel.
				mColor.R = (byte)MathHelper.Lerp(0.0f, mOriginalColor.R, mFadeOutCountdown/mFadeOutTime);
				mColor.G = (byte)MathHelper.Lerp(0.0f, mOriginalColor.G, mFadeOutCountdown/mFadeOutTime);
				mColor.B = (byte)MathHelper.Lerp(0.0f, mOriginalColor.B, mFadeOutCountdown/mFadeOutTime);
				mColor.A = (byte)MathHelper.Lerp(0.0f, mOriginalColor.A, mFadeOutCountdown/mFadeOutTime);
				mFadeOutCountdown -= (float)delta.ElapsedGameTime.TotalSeconds;
				if (mFadeOutCountdown <= 0.0f) {
					Destroy();
					mIsFadingOut = false;
				}
			}
		}

		bool mBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
		{
			if (fixtureB.Body.UserData is Player) {
				var p = fixtureB.Body.UserData as Player;
				if (p.Body == fixtureB.Body) {
					Destroy();
				}
				// Returning false makes Farseer skip the physical response, so the player passes
				// through the pickup.
				return false;
			}
			else if (fixtureB.Body.UserData is Metal) {
				return true;
			}
			else if (fixtureB.Body.UserData is Enemy) {
				if ((fixtureB.Body.UserData as Enemy).Alive) {
					return true;
				}
				return false;
			}
			return true;
		}
	}
}
