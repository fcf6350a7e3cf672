/*
 * Draws the on-screen overlay and turns key presses into overlay toggles. LoadContent must run
 * first, since it supplies the player and mothership that Update and Draw read on every call.
 * Update compares each keyboard state with the one from the previous call, so a held key acts
 * once; it toggles the shop and info panels, buys items and shows the steering hint. Draw renders
 * health, metal, prompts, edge arrows towards the mothership and the objective part, timed
 * messages and open panels. A second additive pass then draws the marker on an objective part that
 * is in view.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Timers;

namespace Shooter
{
    public class HUD
    {
        private SpriteFont mFont;
        private SpriteFont mFontBig;
        private SpriteFont mFontMedium;

        private Texture2D mMothershipArrow;
        private Texture2D mObjectiveMarker;
        private Texture2D mHudBG;
        private Texture2D mHealth;

        private Player mPlayer;
        private Mothership mMothership;

        /// <summary>
        /// Top-left of the HUD background; the health bar, health text, metal count and target
        /// metal are placed relative to it.
        /// </summary>
        private Vector2 mHudPos;

        /// <summary>
        /// Started by StartObjectiveTimer; each of its ticks hides the objective text.
        /// </summary>
        private Timer mShowObjectiveTimer; 
        private bool mShowObjective;
        private string mObjectiveInfo;

        private bool mDrawManeuverMessage;
        /// <summary>
        /// Acts once per start, because its handler stops it after the first tick, 2.5 s after
        /// EnableManeuverMessage.
        /// </summary>
        private Timer mDrawManeuverTimer;

        private bool mShowShop;
        private bool mShowInfo;
        /// <summary>
        /// Keyboard state from the previous Update call. A fresh HUD starts with no keys down, so a
        /// key already held at the first call counts as pressed.
        /// </summary>
        private KeyboardState mOldKeyboardState;

        public HUD()
        {
            mShowObjectiveTimer = new Timer();
            mShowObjectiveTimer.Elapsed += new ElapsedEventHandler(mShowObjectiveTimer_Elapsed);

            mDrawManeuverTimer = new Timer();
            mDrawManeuverTimer.Elapsed += new ElapsedEventHandler(mDrawManeuverTimer_Elapsed);
            mDrawManeuverMessage = false;

            mHudPos = new Vector2(50,50);
        }

        void mDrawManeuverTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mDrawManeuverTimer.Stop();
            mDrawManeuverMessage = false;
        }

        void mShowObjectiveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mShowObjective = false;
        }

        public void LoadContent(ContentManager content, Player player, Mothership mothership)
        {
            mPlayer = player;
            mMothership = mothership;
            mHudBG = content.Load<Texture2D>("hud");
            mHealth = content.Load<Texture2D>("health");
            mFont = content.Load<SpriteFont>("HUDFont");
            mMothershipArrow = content.Load<Texture2D>("arrow");
            mObjectiveMarker = content.Load<Texture2D>("marker");
            mFontBig = content.Load<SpriteFont>("HUDFontBig");
            mFontMedium = content.Load<SpriteFont>("HUDFontMedium");
        }


        public void Update()
        {
            // Polls the keyboard itself; the overload below accepts any keyboard state.
            Update(Keyboard.GetState());
        }

        /// <summary>
        /// B opens and closes the shop while the player can buy, its number keys buy, I shows the
        /// game info, and W, A, S or D tells the player that the arrows steer. A key counts on the
        /// frame it goes down, so a held key counts once.
        /// </summary>
        public void Update(KeyboardState keyboard)
        {
            // The toggle comes before the CanBuy check below, so pressing B out of buying range
            // leaves the shop closed.
            if (WasPressed(keyboard, Keys.B))
            {
                mShowShop = !mShowShop;
            }
            // The shop closes when the buying window after a mothership contact ends.
            mShowShop &= mPlayer.CanBuy;
            // Key D1 + i buys item i, so '1' buys item 0. The mShowShop test stops buying as soon
            // as the shop is shut. Keys D1 to D9 are consecutive, so this works for up to nine
            // items.
            for (int i = 0; mShowShop && i < Shop.PRICES.Length; i++)
            {
                if (WasPressed(keyboard, Keys.D1 + i))
                {
                    Shop.Buy(mPlayer, i);
                }
            }
            if (WasPressed(keyboard, Keys.I))
            {
                mShowInfo = !mShowInfo;
            }
            if (WasPressed(keyboard, Keys.W) || WasPressed(keyboard, Keys.A) ||
                WasPressed(keyboard, Keys.S) || WasPressed(keyboard, Keys.D))
            {
                EnableManeuverMessage();
            }
            // Stored last, after every check, so all checks compare against the same previous
            // frame.
            mOldKeyboardState = keyboard;
        }

        private bool WasPressed(KeyboardState keyboard, Keys key)
        {
            // True only on the first frame a key is down.
            return keyboard.IsKeyDown(key) && mOldKeyboardState.IsKeyUp(key);
        }

        public void Draw(SpriteBatch batch)
        {
            batch.Begin();

            batch.Draw(mHudBG, mHudPos, Color.White);
            // The bar is cropped to the health fraction. The float casts prevent integer division,
            // which would give 0 below full health. For example, a 200-pixel bar at 3 of 4 health
            // shows 150 pixels.
            batch.Draw(mHealth, mHudPos + new Vector2(106, 18), new Rectangle(0, 0, (int)(mHealth.Width * ((float)mPlayer.Health / (float)mPlayer.MaxHealth)), mHealth.Height),
                Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            string metal = mPlayer.Metal.ToString();
            Vector2 metalPos = new Vector2(150, 35);
            // Four black copies shifted by one pixel, with the white text drawn on top, give the
            // number an outline; the other texts repeat this with two-pixel offsets.
            batch.DrawString(mFont, metal, mHudPos + metalPos + new Vector2(-1, 0), Color.Black);
            batch.DrawString(mFont, metal, mHudPos + metalPos + new Vector2(1, 0), Color.Black);
            batch.DrawString(mFont, metal, mHudPos + metalPos + new Vector2(0, -1), Color.Black);
            batch.DrawString(mFont, metal, mHudPos + metalPos + new Vector2(0, 1), Color.Black);
            batch.DrawString(mFont, metal, mHudPos + metalPos, Color.White);

            string health = mPlayer.Health + "/" + mPlayer.MaxHealth;
            // In god mode the number is replaced by a fixed text.
            health = mPlayer.IsGodMode ? "IDDQD" : health;
            Vector2 healthPos = new Vector2(150, 10);
            batch.DrawString(mFont, health, mHudPos + healthPos + new Vector2(-2, 0), Color.Black);
            batch.DrawString(mFont, health, mHudPos + healthPos + new Vector2(2, 0), Color.Black);
            batch.DrawString(mFont, health, mHudPos + healthPos + new Vector2(0, -2), Color.Black);
            batch.DrawString(mFont, health, mHudPos + healthPos + new Vector2(0, 2), Color.Black);
            batch.DrawString(mFont, health, mHudPos + healthPos, Color.White);

            // The shop prompt shows only while the player may buy, matching the check in Update.
            if (mPlayer.CanBuy)
            {
                string shoptext = "'B' to open shop";
                Vector2 shopPos = new Vector2(0, 720);
                batch.DrawString(mFontMedium, shoptext, shopPos + new Vector2(2, 0), Color.Red);
                batch.DrawString(mFontMedium, shoptext, shopPos + new Vector2(-2, 0), Color.Red);
                batch.DrawString(mFontMedium, shoptext, shopPos + new Vector2(0, 2), Color.Red);
                batch.DrawString(mFontMedium, shoptext, shopPos + new Vector2(0, -2), Color.Red);
                batch.DrawString(mFontMedium, shoptext, shopPos, Color.Yellow);
            }

            string infotext = "'I' to view game info";
            Vector2 infopos = new Vector2(750, 720);
            batch.DrawString(mFont, infotext, infopos + new Vector2(2, 0), Color.Red);
            batch.DrawString(mFont, infotext, infopos + new Vector2(-2, 0), Color.Red);
            batch.DrawString(mFont, infotext, infopos + new Vector2(0, 2), Color.Red);
            batch.DrawString(mFont, infotext, infopos + new Vector2(0, -2), Color.Red);
            batch.DrawString(mFont, infotext, infopos, Color.Yellow);

            Camera cam = Universe.GetInstance().Camera;
            Viewport vp = Game1.Instance.GraphicsDevice.Viewport;
            // The visible world area, built from the negated camera position and the viewport
            // size; arrows appear only for points outside it.
            Rectangle screenRect = new Rectangle((int)-cam.CameraPosition.X, (int)-cam.CameraPosition.Y,
                vp.Width, vp.Height);

            // The mothership's physics position, scaled by 64 into the coordinates that screenRect
            // uses.
            Vector2 worldPos = mMothership.Body.WorldCenter * 64;

            if (!screenRect.Contains(new Point((int)worldPos.X, (int)worldPos.Y)))
            {
                Vector2 drawPos;
                float angle;
                GetPositionAndRotationOfArrowTo(worldPos, out drawPos, out angle);

                Vector2 origin = new Vector2(mMothershipArrow.Width / 2.0f, mMothershipArrow.Height / 2.0f);
                batch.Draw(mMothershipArrow, drawPos, null, Color.White, angle, origin, 1, SpriteEffects.None, 1);
            }

            bool showObjectiveMarker = false;
            Vector2 worldPosObjective = Vector2.Zero;
            // Target metal and target part are checked independently, so an objective may show
            // either one, both or neither.
            if (mPlayer.CurrentObjective != null && mPlayer.CurrentObjective.TargetMetal > 0)
            {
                batch.DrawString(mFont, "Target metal: " + mPlayer.CurrentObjective.TargetMetal,
                    mHudPos + new Vector2(20, 65), Color.White);
            }
            if (mPlayer.CurrentObjective != null && mPlayer.CurrentObjective.TargetPart != null)
            {
                MothershipPart targetPart = mPlayer.CurrentObjective.TargetPart;

                // A part off screen gets a red arrow; a part in view gets the marker instead.
                if (!screenRect.Contains(new Point((int)targetPart.Position.X, (int)targetPart.Position.Y)))
                {
                    Vector2 drawPos;
                    float angle;
                    GetPositionAndRotationOfArrowTo(targetPart.Position, out drawPos, out angle);

                    Vector2 origin = new Vector2(mMothershipArrow.Width / 2.0f, mMothershipArrow.Height / 2.0f);
                    batch.Draw(mMothershipArrow, drawPos, null, Color.Red, angle, origin, 1, SpriteEffects.None, 1);
                }
                else
                {
                    showObjectiveMarker = true;
                    Vector2 offs = targetPart.Position - mPlayer.Position;
                    // Screen centre plus the part's offset from the player, less half the marker
                    // size so that the marker is centred on the part.
                    worldPosObjective = cam.ScreenCenter + offs - new Vector2(mObjectiveMarker.Width / 2.0f, mObjectiveMarker.Height / 2.0f);
                }
            }
            // A null objective is treated as all objectives done.
            if (mPlayer.CurrentObjective == null)
            {
                string won = "VICTORIYA!";
                Vector2 pos = new Vector2(300, 100);
                batch.DrawString(mFontBig, won, pos + new Vector2(2, 0), Color.Red);
                batch.DrawString(mFontBig, won, pos + new Vector2(-2, 0), Color.Red);
                batch.DrawString(mFontBig, won, pos + new Vector2(0, 2), Color.Red);
                batch.DrawString(mFontBig, won, pos + new Vector2(0, -2), Color.Red);
                batch.DrawString(mFontBig, won, pos, Color.Yellow);
            }

            if (mShowObjective)
            {
                Vector2 pos = new Vector2(170, 160);

                batch.DrawString(mFontMedium, mObjectiveInfo, pos + new Vector2(2, 0), Color.Red);
                batch.DrawString(mFontMedium, mObjectiveInfo, pos + new Vector2(-2, 0), Color.Red);
                batch.DrawString(mFontMedium, mObjectiveInfo, pos + new Vector2(0, 2), Color.Red);
                batch.DrawString(mFontMedium, mObjectiveInfo, pos + new Vector2(0, -2), Color.Red);
                batch.DrawString(mFontMedium, mObjectiveInfo, pos, Color.Yellow);
            }

            if (mDrawManeuverMessage)
            {
                string txt = "In 'Repair Mother Russia', arrows control you.";
                Vector2 pos = new Vector2(90, 210);
                batch.DrawString(mFontMedium, txt, pos + new Vector2(2, 0), Color.Red);
                batch.DrawString(mFontMedium, txt, pos + new Vector2(-2, 0), Color.Red);
                batch.DrawString(mFontMedium, txt, pos + new Vector2(0, 2), Color.Red);
                batch.DrawString(mFontMedium, txt, pos + new Vector2(0, -2), Color.Red);
                batch.DrawString(mFontMedium, txt, pos, Color.Yellow);
            }

            if (mShowShop)
            {
                // One line per price, numbered from 1 to match the buy keys; Shop.NAMES must have
                // at least as many entries as Shop.PRICES.
                string[] lines = new string[Shop.PRICES.Length];
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = "'" + (i + 1) + "' " + Shop.NAMES[i] + " - " + Shop.PRICES[i] + " metal";
                }
                DrawPanel(batch, "Shop", lines);
            }

            if (mShowInfo)
            {
                string objective = mPlayer.CurrentObjective != null ? mPlayer.CurrentObjective.Text : "All objectives done";
                DrawPanel(batch, "Game info", new string[] {
                    "Arrow keys: fly", "Mouse: aim", "Left button: fire",
                    "Right button: fire a missile (20 metal)", "'B': open the shop at the mothership",
                    "'I': show or hide this", "Objective: " + objective });
            }

            // The first batch ends here so that the marker can go in a batch with additive
            // blending, which is set per Begin.
            batch.End();

            if (showObjectiveMarker)
            {
                batch.Begin(SpriteSortMode.Immediate, BlendState.Additive);

                batch.Draw(mObjectiveMarker, worldPosObjective, Color.White);

                batch.End();
            }
        }

        /// <summary>
        /// A title and lines of text on the HUD's panel, top right, clear of the ship in the middle.
        /// </summary>
        private void DrawPanel(SpriteBatch batch, string title, string[] lines)
        {
            Vector2 pos = new Vector2(460, 50);
            // The background texture is stretched to 560 pixels wide and 80 plus 25 per line tall;
            // three lines give 155 pixels.
            batch.Draw(mHudBG, new Rectangle((int)pos.X - 20, (int)pos.Y - 20, 560, 80 + 25 * lines.Length), Color.White);
            batch.DrawString(mFontMedium, title, pos, Color.Yellow);
            for (int i = 0; i < lines.Length; i++)
            {
                // Lines start 45 pixels below the title and sit 25 pixels apart.
                batch.DrawString(mFont, lines[i], pos + new Vector2(0, 45 + 25 * i), Color.White);
            }
        }

        private void GetPositionAndRotationOfArrowTo(Vector2 toLocation, out Vector2 position, out float rotation)
        {
            Viewport vp = Game1.Instance.GraphicsDevice.Viewport;

            // The direction is measured from the player, not the camera, to the target.
            Vector2 direction = toLocation - mPlayer.Position;
            direction.Normalize();

            // The arrow sits on a circle whose radius is half the smaller viewport side, pulled in
            // by half the arrow's size. On a 1280×720 viewport with a 64-pixel arrow, it lands 360
            // - 32 = 328 pixels from the screen centre.
            float padding = MathHelper.Min(vp.Width, vp.Height) / 2f;
            float size = MathHelper.Max(mMothershipArrow.Width, mMothershipArrow.Height);

            Camera cam = Universe.GetInstance().Camera;
            position = cam.ScreenCenter + direction * (padding - size / 2f);
            // Angle of the reversed direction, which is the direction's own angle plus π.
            rotation = (float)System.Math.Atan2(-direction.Y, -direction.X);
        }

        public void StartObjectiveTimer(string info)
        {
            // Shows the text until the timer's first tick, 5 s later, clears the flag.
            mObjectiveInfo = info;
            mShowObjective = true;
            mShowObjectiveTimer.Interval = 5000;
            mShowObjectiveTimer.Start();
        }

        internal void EnableManeuverMessage()
        {
            // Shows the steering hint; the timer's handler hides it and stops the timer 2.5 s
            // later.
            mDrawManeuverMessage = true;
            mDrawManeuverTimer.Interval = 2500;
            mDrawManeuverTimer.Start();
        }
    }
}
