/*
 * Controls the player's ship. Arrow keys set thrust, the mouse aims from the viewport center, and
 * its buttons fire two weapons that each cost metal. A small hull body picks up metal, docks at
 * the mothership and touches parts, while a larger tractor-beam circle records nearby metal that
 * Update then pulls in. Death scatters metal, respawns the ship at the mothership and pans the
 * camera there. System.Timers timers clear the frozen, invulnerable and buy flags on thread-pool
 * threads, while Update and the collision handlers read and set those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework.Content;
using System.Timers;

namespace Shooter
{
    public class Player : Ship
    {

        /// <summary>
        /// Force applied to each beamed metal per Update; the pull direction is normalized first.
        /// </summary>
        float mTractorBeamStrength = 0.15f;

        ParticleEngine mParticleEngine;

        bool mIsMoving;

        /// <summary>
        /// Both values are in seconds and are multiplied by 1000 for Timer.Interval; for example,
        /// 4.5 becomes 4500 ms.
        /// </summary>
        const float SPAWN_INVURNABILITY_TIME = 4.5f;
        const float DEATH_FREEZE_TIME = 1.5f;
        /// <summary>
        /// Created without an interval; ToggleSpawnInvurnability and ScheduleUnfreeze set one
        /// before each Start.
        /// </summary>
        Timer mSpawnInvurnabilityTimer = new Timer();
        Timer mUnfreezeTimer = new Timer();

        /// <summary>
        /// ResetPlayer restores health to this value, and regeneration never raises health above
        /// it.
        /// </summary>
        int mMaxHealth = 10;

        private MouseState mMouseState;

        // Physics that stops the blocks from hitting us when they are too far away.
        Body mTractorBeamCollision;

        // The amount of metal this player has collected
        int mMetal;

        /// <summary>
        /// Metal currently pulled by the beam. The tractor-beam handler fills it up to
        /// tractorBeamCapacity. Entries are removed when metal is picked up or is no longer Alive,
        /// and ResetPlayer clears the list.
        /// </summary>
        public List<Metal> beamingMetalList = new List<Metal>();

        // These input states are meant to solve the problem that input
        // can come faster than the game loop, and thus we cannot register every Key Down event
        KeyboardState mOldKeyboardState;

        // current objective, includes the next part we're gathering
        Objective mCurrentObjective;

        // Camera Logic
        bool mFrozen;

        public Player(Vector2 position, World world)
            : base(position)
        {

            // Cat5 colliding only with Cat4. Its radius of 3, against the hull's 0.4, lets metal
            // register well before it touches the ship. Update moves this body to the hull's
            // position by hand.
            mTractorBeamCollision = BodyFactory.CreateCircle(world, 3f, 1f, position);
            mTractorBeamCollision.CollisionCategories = Category.Cat5;
            mTractorBeamCollision.CollidesWith = Category.Cat4;
            mTractorBeamCollision.UserData = this;


            mTractorBeamCollision.OnCollision += new OnCollisionEventHandler(mTractorBeamCollision_OnCollision);
            mTractorBeamCollision.OnSeparation += new OnSeparationEventHandler(mTractorBeamCollision_OnSeparation);

            // Positions of this body are in physics units; the code multiplies them by 64 to get
            // pixels.
            mBody = BodyFactory.CreateCircle(world, 0.4f, 1f, position);
            mBody.BodyType = BodyType.Dynamic;
            mBody.LinearDamping = 1f;
            mBody.CollisionCategories = Category.Cat1;
            mBody.CollidesWith = (Category.Cat2 |
                                    Category.Cat3 |
                                    Category.Cat4 |
                                    Category.Cat6 |
                                    Category.Cat7);
            mBody.UserData = this;

            // Create our Engine, obviously it works!

            SetEngine(new Engine(1f, this, 12f));
            SetWeapon(new Weapon(1f, this, 0.8f, 30));
            SetSecondaryWeapon(new MissileLauncher(1f, this, 0.8f, 30));
            mBody.OnCollision += new OnCollisionEventHandler (mBody_OnCollision);

            // Toggle spawn invurnability
            mSpawnInvurnabilityTimer.Elapsed += new ElapsedEventHandler(mSpawnInvurnabilityTimer_Elapsed);

            // Unfreeze the player after Death freeze time
            mUnfreezeTimer.Elapsed += new ElapsedEventHandler(mUnfreezeTimer_Elapsed);

            mOldKeyboardState = Keyboard.GetState();
            // At most two metals are pulled at a time.
            tractorBeamCapacity = 2;

            mCurrentObjective = ObjectiveManager.Instance.GetFirstObjective();

            // ResetPlayer reads the mothership's body through Universe, so the mothership must
            // exist before a player is constructed.
            ResetPlayer();
            mCanBuy = false;
            mBuyTimer = new Timer();
            mBuyTimer.Elapsed += new ElapsedEventHandler(mBuyTimer_Elapsed);
            // Spawning repeats the death sequence: the ship is frozen for 1.5 s while the camera
            // pans from the world origin to the spawn point in pixels. The camera must already
            // exist in Universe.
            ScheduleUnfreeze(DEATH_FREEZE_TIME);
            StartCameraPan(Vector2.Zero, GetSpawnPosition() * 64, DEATH_FREEZE_TIME);
            mFrozen = true;

            // Regeneration variables.
            regenTimer = 0;
            // Counted in Update calls, not seconds; at 60 updates per second, 180 is 3 s.
            regenTimerInitial = 180;
            regenAmount = 1;
            regenEnabled = false;
        }


        private MothershipPart pullingPart;
        private bool mIsBeamingPart;
        private Vector2 mBeamingPartPos;

        // Care Bear Stare
        private Texture2D textureBeam;

        /// <summary>
        /// The amount of blocks the tractor beam can pull at a time
        /// </summary>
        private int tractorBeamCapacity;

        /// <summary>
        /// True only during a short window that each mothership contact opens and mBuyTimer closes.
        /// </summary>
        bool mCanBuy;
        private Timer mBuyTimer;

        public int MaxHealth
        {
            get
            {
                return mMaxHealth;
            }
            set
            {
                mMaxHealth = value;
            }
        }

    
        public bool CanBuy
        {
            get { return mCanBuy; }
        }

        public MothershipPart PullingPart
        {
            get { return pullingPart; }
            set { pullingPart = value; }
        }

        public int TractorBeamCapacity
        {
            get { return tractorBeamCapacity; }
            set { tractorBeamCapacity = value; }
        }

        public int Metal
        {
            get { return mMetal; }
            set { mMetal = value; }
        }

        public Objective CurrentObjective
        {
            get { return mCurrentObjective; }
        }

        /// <summary>
        /// True from a death or spawn until the unfreeze timer fires; while it is set, thrust and
        /// both weapons are ignored.
        /// </summary>
        public bool Frozen
        {
            get { return mFrozen; }
        }

        //private float regen Timer declarations
        int regenTimer;         //countdown from regen Timer to regen HP
        int regenTimerInitial;  //constant that regen Timer sets to after regen, depletes and starts regen again.
        int regenAmount;        //The amount of regen at a time.
        bool regenEnabled;      //regen Timer will only start counting down after you've left mothership.


        /// <summary>
        /// Closes the buy window and also disables regeneration, which mothership contact had
        /// enabled.
        /// </summary>
        private void mBuyTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mCanBuy = false;
            mBuyTimer.Stop();

            regenEnabled = false;
        }

        #region Unfreeze
        private void mUnfreezeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mFrozen = false;
            mUnfreezeTimer.Stop();
        }
        #endregion

        #region InvurnabilityTimer
        /// <summary>
        /// Sets the inherited god-mode flag and schedules its end after 4.5 s.
        /// </summary>
        private void ToggleSpawnInvurnability()
        {
            mIsGodMode = true;
            mSpawnInvurnabilityTimer.Interval = (SPAWN_INVURNABILITY_TIME * 1000);
            mSpawnInvurnabilityTimer.Start();
        }

        private void mSpawnInvurnabilityTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mIsGodMode = false;
            mSpawnInvurnabilityTimer.Stop();
        }
        #endregion

        /// <summary>
        /// Returns false for metal, the mothership and parts, so the hull passes through them; any
        /// other body collides normally.
        /// </summary>
        private bool mBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            Metal metal = fixtureB.Body.UserData as Metal;
            
            if(metal != null)
            {
                SoundManager.Instance.GetSoundByName("MetalPickup").Play();
                mMetal += metal.Amount;

                // Walking backwards keeps RemoveAt from skipping the element that shifts into the
                // removed slot.
                for (int i = beamingMetalList.Count - 1; i >= 0; i--)
                {
                    if(beamingMetalList[i] == metal)
                    {
                        beamingMetalList.RemoveAt(i);
                    }
                }
                return false;
            }

            Mothership mothership = fixtureB.Body.UserData as Mothership;

            // Ifall han lyckades samla på sig tillräckligt med metalls..
            if (mothership != null)
            {
                // A completed objective costs its TargetMetal before the next objective is
                // fetched; for example, 50 metal with a target of 30 leaves 20.
                if (mCurrentObjective != null && mCurrentObjective.IsCompleted(this))
                {
                    mMetal -= mCurrentObjective.TargetMetal;
                    mCurrentObjective = ObjectiveManager.Instance.GetNextObjective(mCurrentObjective);
                }

                EnableCanBuy();

                // Start Regen Timer
                if (regenEnabled == false)
                {
                    // Only the first contact while regeneration is off resets the countdown, so
                    // further contacts do not restart it.
                    regenEnabled = true;
                    regenTimer = regenTimerInitial;
                }

                return false;
            }
            MothershipPart part = fixtureB.Body.UserData as MothershipPart;
            if (part != null)
            {
                // The part's position is kept in physics units for Draw, which draws one beam and
                // then clears mIsBeamingPart.
                pullingPart = part;
                mIsBeamingPart = true;
                mBeamingPartPos = pullingPart.Body.Position;
                return false;
            }
            return true;
        }

        private void EnableCanBuy()
        {
            mCanBuy = true;
            mBuyTimer.Interval = 200;       // Allow buying for very few MS
            mBuyTimer.Start();
        }

        /// <summary>
        /// Order matters. Metal is scattered before ResetPlayer zeroes it, at half rounded down (7
        /// gives 3). The explosion uses the body position before ResetPlayer moves it, while the
        /// teleport effect afterwards appears at the spawn point.
        /// </summary>
        protected override bool Die()
        {
            // We Died

            // Drop our Metal, IN A RADIUS
            ScatterMetal(mMetal / 2, 2.5f);

            // Explosion
            Universe.GetInstance().CreateExplosion(mBody.Position);

            // Freeze and pan both last 1.5 s; the pan runs from the pixel position of death to the
            // spawn point in pixels.
            ScheduleUnfreeze(DEATH_FREEZE_TIME);
            
            // StartCameraPan
            StartCameraPan(mPosition, GetSpawnPosition() * 64, DEATH_FREEZE_TIME);
           
            mFrozen = true;

            // Reset player and make its body invisible.
            ResetPlayer();
            Universe.GetInstance().CreateTeleport(mBody.Position);
            return false;
        }

        private void StartCameraPan(Vector2 from, Vector2 to, float inTime)
        {
            Universe.GetInstance().Camera.PlayCameraPan(from, to, inTime);
        }

        protected void ScheduleUnfreeze(float UnfreezeTime)
        {
            // Seconds to milliseconds; for example, 1.5 gives 1500.
            mUnfreezeTimer.Interval = (UnfreezeTime * 1000);
            mUnfreezeTimer.Start();
        }

        /// <summary>
        /// Adds only live metal, and only while below capacity; Contains keeps any metal from
        /// appearing twice. Returning false lets the beam circle overlap metal without pushing it.
        /// </summary>
        private bool mTractorBeamCollision_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            Metal metal = fixtureB.Body.UserData as Metal;
            if(metal != null && metal.Alive && beamingMetalList.Count < tractorBeamCapacity)
            {
                if(!beamingMetalList.Contains(metal))
                {
                    beamingMetalList.Add(metal);
                }
            }

            return false;
        }

        /// <summary>
        /// Only the flag is cleared here. The metal stays in beamingMetalList, and Update sets the
        /// flag again for each listed metal.
        /// </summary>
        private void mTractorBeamCollision_OnSeparation(Fixture fixtureA, Fixture fixtureB)
        {
            Metal metal = fixtureB.Body.UserData as Metal;
            if (metal != null && metal.IsGettingBeamed)
            {
                metal.IsGettingBeamed = false;
            }
        }

        #region Death/Respawn
        /// <summary>
        /// Returns a point in physics units, offset by (-0.5, 4) from the mothership body. For
        /// example, a body at (10, 10) gives (9.5, 14), or (608, 896) in pixels.
        /// </summary>
        private Vector2 GetSpawnPosition()
        {
            Mothership ship = Universe.GetInstance().Mothership;

            return ship.Body.Position + new Vector2(-0.5f, 4);
        }

        /// <summary>
        /// Restores full health, drops all metal, stops the body and moves both bodies to the spawn
        /// point. The pixel position is set directly so it matches at once. It then starts spawn
        /// invulnerability and empties the beam list.
        /// </summary>
        private void ResetPlayer()
        {
            mHealth = mMaxHealth;
            mIsMoving = false;
            mMetal = 0;

            mBody.LinearVelocity = Vector2.Zero;
            mBody.AngularVelocity = 0;

            // Spawn right in front of the ship at the entrance
            Vector2 spawnPosition = GetSpawnPosition();
            
            mBody.Position = spawnPosition;
            mPosition = spawnPosition * 64;
            mTractorBeamCollision.Position = spawnPosition;

            ToggleSpawnInvurnability();
            beamingMetalList.Clear();
        }
        #endregion

        #region LoadContent
        public override void LoadContent(ContentManager Content)
        {
            mTexture = Content.Load<Texture2D>("Ship");
            textureBeam = Content.Load<Texture2D>("Beam");
            List<Texture2D> textures = new List<Texture2D>();
            textures.Add(Content.Load<Texture2D>("circle"));
            textures.Add(Content.Load<Texture2D>("star"));
            textures.Add(Content.Load<Texture2D>("diamond"));
            // LoadContent must run before Update or Draw, because both use mParticleEngine.
            mParticleEngine = new ParticleEngine(textures, new Vector2(), 5, 3, ParticleType.Engine);
        }
        #endregion

        #region Update
        public override void Update(GameTime delta)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            
            mMouseState = Mouse.GetState();

            // update the two physics bodies
            mTractorBeamCollision.Position = mBody.Position;
            
            Vector2 direction = Vector2.Zero;
            mIsMoving = false;
            // Later keys override earlier ones: Up with Down gives Down, and Left with Right gives
            // Right.
            if (keyboardState.IsKeyDown(Keys.Up))
            {
                direction.Y = -1f;
                mIsMoving = true;
            }
            if (keyboardState.IsKeyDown(Keys.Down))
            {
                direction.Y = 1f;
                mIsMoving = true;
            }
            if (keyboardState.IsKeyDown(Keys.Left))
            {
                direction.X = -1f;
                mIsMoving = true;
            }
            if (keyboardState.IsKeyDown(Keys.Right))
            {
                direction.X = 1f;
                mIsMoving = true;
            }

            if (direction.LengthSquared() > 0 && !mFrozen)
            {
                // Normalizing keeps diagonals at unit length; for example, (1, 1) becomes about
                // (0.707, 0.707).
                direction.Normalize();

                this.Engine.ThrusterOutput = 1f;
            }
            else
            {
                this.Engine.ThrusterOutput = 0f;
                mIsMoving = false;
            }

            // Thrust is called on every Update, with zero output while idle or frozen.
            this.Engine.Thrust(direction);
            Vector2 mouseCoords = new Vector2(mMouseState.X, mMouseState.Y);

            // Our direction to shoot
            mDirection = (mouseCoords - new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width / 2f,
                                                 Game1.Instance.GraphicsDevice.Viewport.Height / 2f));

            // Aim runs from the viewport center to the mouse. A mouse exactly at the center skips
            // this normalize and leaves a zero vector.
            if (mDirection.LengthSquared() > 0)
            {
                mDirection.Normalize();
            }
                

            if (mMouseState.LeftButton == ButtonState.Pressed && !mFrozen)
            {
                // Cost is paid only if the weapon can fire and the metal covers it; for example, a
                // cost of 3 with 2 metal fires nothing.
                if (mWeapon.CanFire() && mWeapon.MetalCost <= mMetal)
                {
                    mMetal -= mWeapon.MetalCost;
                    mWeapon.Fire();
                }
            }

            if (mMouseState.RightButton == ButtonState.Pressed && !mFrozen)
            {
                if (SecondaryWeapon.CanFire() && SecondaryWeapon.MetalCost <= mMetal)
                {
                    mMetal -= SecondaryWeapon.MetalCost;
                    SecondaryWeapon.Fire();
                }
            }

            //update particle engine
            mParticleEngine.EmitterLocation = Position - mDirection * 25;
            // The emitter sits 25 pixels behind the ship along the aim direction and emits only
            // while the ship is thrusting.
            mParticleEngine.Update(mIsMoving); 

            mOldKeyboardState = keyboardState;

            // Remove destroyed metal objects from our list and apply physics on metals that are beamed.
            for (int i = beamingMetalList.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps removals from skipping entries.
                if(!beamingMetalList[i].Alive)
                {
                    beamingMetalList.RemoveAt(i);
                }
                else
                {
                    // Apply physics
                    Vector2 pullDirection = mPosition - beamingMetalList[i].Position;
  
                    // The normalized direction makes the pull the same at any distance.
                    pullDirection.Normalize();
                    beamingMetalList[i].Body.ApplyForce(pullDirection * mTractorBeamStrength);

                    beamingMetalList[i].IsGettingBeamed = true;
                }
            }

            #region Regeneration
            // After regenTimer reaches zero, the next Update heals and reloads it, so heals come
            // every 181 Updates. Health is raised only if the result stays within MaxHealth; for
            // example, 9 becomes 10 but 10 stays at 10.
            if (this.regenEnabled)
            {
                // Start Regen Timer after first time back in mothership.
                if (regenTimer > 0)
                {
                    regenTimer--;
                }
                else
                {
                    regenTimer = regenTimerInitial;
                    if (this.mHealth + this.regenAmount <= MaxHealth)
                    {
                        this.mHealth += this.regenAmount;
                    }
                }
            }
            #endregion

            // The base update runs after the thrust and beam forces have been applied.
            base.Update(delta);
        }
        #endregion

        #region Draw
        public override void Draw(GameTime delta, SpriteBatch spriteBatch)
        {
            mParticleEngine.Draw(spriteBatch);

            // For the moon mining.
            // Rita den snygga lasern från Delfinen.
            if (mIsBeamingPart)
            {
                // A part beam shows for one Draw after each part contact, because the flag is
                // cleared here; without a new contact, pullingPart is reset to null.
                DrawBeam(mBeamingPartPos, spriteBatch, 0.5f);
                mIsBeamingPart = false;
            }
            else
            {
                if (pullingPart != null)
                    pullingPart = null;
            }

            for (int i = 0; i < beamingMetalList.Count; i++)
            {
                DrawBeam(beamingMetalList[i].Body.Position, spriteBatch, 0.25f);
            }

            base.Draw(delta, spriteBatch);
        }

        /// <summary>
        /// Centers the beam texture on the midpoint between the hull and the object, stretched to
        /// their distance and turned to their direction; width sets the Y scale. Example: hull (0,
        /// 0) and object (2, 0) give center (64, 0) and a length of 128 pixels, so a 256-pixel-wide
        /// texture gets X scale 0.5.
        /// </summary>
        private void DrawBeam(Vector2 objectPosition, SpriteBatch batch, float width)
        {
            //draw the 'beam'
            Vector2 source = ((mBody.Position + objectPosition) / 2) * 64;
            Vector2 beamDirection = mBody.Position - objectPosition;
            float beamLength = beamDirection.Length() * 64;
            Vector2 beamScale = new Vector2(beamLength / textureBeam.Width, width);
            Vector2 beamDirectionCopy = Vector2.UnitX;
            float rotation = (float)MathUtils.VectorAngle(ref beamDirectionCopy, ref beamDirection);
            Vector2 origin = new Vector2(textureBeam.Width / 2, textureBeam.Height / 2);

            batch.Draw(textureBeam, source, null, Color.White, rotation, origin, beamScale, SpriteEffects.None, 0f);
        }
        #endregion

        /// <summary>
        /// Called when a part reaches the mothership; unlike docking, advancing the objective here
        /// spends no metal.
        /// </summary>
        public void CollectedMothershipPart()
        {
            if (mCurrentObjective.IsCompleted(this))
            {
                mCurrentObjective = ObjectiveManager.Instance.GetNextObjective(mCurrentObjective);
            }
        }
    }
}
