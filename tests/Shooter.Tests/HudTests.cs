/*
 * Drives the HUD's keys through the shared game fixture and checks what they change: buying
 * upgrades with metal at the mothership, toggling the game info panel and showing the maneuver
 * message. Keys go straight into the HUD's Update rather than through a real keyboard. Shop checks
 * read the player's metal and stats. The panel and message checks count pixels of chosen colours
 * in fixed screen rectangles after a frame is drawn. Each test body runs inside mGame.Run.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shooter.Tests
{
    /// <summary>
    /// The HUD's keys: the shop at the mothership, the game info panel and the maneuver message.
    /// </summary>
    [Collection("Game")]
    public class HudTests
    {
        readonly GameFixture mGame;

        public HudTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// Presses the keys one after the other on the HUD, each released before the next.
        /// </summary>
        void Press(params Keys[] keys)
        {
            // Each key is sent as a state with only that key down, then an empty state, so the HUD
            // sees a release before the next key; B then D1 arrive as two separate presses.
            foreach (Keys key in keys)
            {
                Game1.Instance.HUD.Update(new KeyboardState(key));
                Game1.Instance.HUD.Update(new KeyboardState());
            }
        }

        [Fact]
        public void TheShopAtTheMothershipSellsWhatThePlayerCanPayFor()
        {
            mGame.Run(() =>
            {
                Player player = mGame.Player;
                player.Body.Position = mGame.Universe.Mothership.Body.Position;
                // A frame runs with the player on the mothership before CanBuy is read.
                mGame.Frames(1);
                Assert.True(player.CanBuy);

                player.Metal = 70;
                int maxHealth = player.MaxHealth;
                int capacity = player.TractorBeamCapacity;
                float interval = player.Weapon.FireInterval;
                // B opens the shop and D1 buys the health upgrade: 70 metal less 50 leaves 20, and
                // MaxHealth rises by 2.
                Press(Keys.B, Keys.D1);
                Assert.Equal(20, player.Metal);
                Assert.Equal(maxHealth + 2, player.MaxHealth);

                // 20 metal buys neither the beam (40) nor the gun (60).
                Press(Keys.D2, Keys.D3);
                Assert.Equal(20, player.Metal);
                Assert.Equal(capacity, player.TractorBeamCapacity);
                Assert.Equal(interval, player.Weapon.FireInterval);

                player.Metal = 100;
                // With 100 metal, D2 (40) then D3 (60) both go through and leave 0; the gun's fire
                // interval drops to three quarters.
                Press(Keys.D2, Keys.D3);
                Assert.Equal(0, player.Metal);
                Assert.Equal(capacity + 1, player.TractorBeamCapacity);
                Assert.Equal(interval * 0.75f, player.Weapon.FireInterval);

                // B closes it.
                player.Metal = 50;
                // The shop is still open from the earlier B, so this B closes it and D1 then
                // spends nothing.
                Press(Keys.B, Keys.D1);
                Assert.Equal(50, player.Metal);
            });
        }

        [Fact]
        public void TheShopOpensOnlyWhileThePlayerCanBuy()
        {
            mGame.Run(() =>
            {
                Player player = mGame.Player;
                player.Body.Position = mGame.Universe.Mothership.Body.Position + new Microsoft.Xna.Framework.Vector2(0, 10);
                mGame.Frames(1);
                // The buying window closes 200 ms after the last contact.
                Thread.Sleep(300);
                Assert.False(player.CanBuy);
                player.Metal = 100;
                int maxHealth = player.MaxHealth;
                // With CanBuy false, B opens nothing, so D1 buys nothing even with 100 metal.
                Press(Keys.B, Keys.D1);
                Assert.Equal(100, player.Metal);
                Assert.Equal(maxHealth, player.MaxHealth);
            });
        }

        [Fact]
        public void IShowsTheGameInfoPanelTopRightAndASecondIHidesIt()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                // Most of the panel is the HUD's background colour.
                Rectangle panel = new Rectangle(440, 30, 560, 255);
                Color background = new Color(32, 48, 80);
                // The panel counts as shown when more than half of its 560 by 255 pixels, over
                // 71,400 of 142,800, are exactly the background colour.
                Func<bool> shown = () => mGame.CountPixels(panel, c => c == background) > panel.Width * panel.Height / 2;
                Assert.False(shown());
                Press(Keys.I);
                // A frame is drawn after the key so that the pixel count sees the change.
                mGame.Frames(1);
                Assert.True(shown());
                Press(Keys.I);
                mGame.Frames(1);
                Assert.False(shown());
            });
        }

        [Fact]
        public void WShowsTheManeuverMessageForTwoAndAHalfSeconds()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                // The message's yellow letters, in a strip clear of the other texts.
                Rectangle strip = new Rectangle(80, 200, 700, 40);
                Func<bool> shown = () => mGame.CountPixels(strip, c => c.R > 200 && c.G > 200 && c.B < 100) > 500;
                Assert.False(shown());
                Stopwatch watch = Stopwatch.StartNew();
                Press(Keys.W);
                mGame.Frames(1);
                Assert.True(shown());
                mGame.FramesUntil(() => !shown(), 300);
                // The stopwatch runs from the press until the first frame without the message, so
                // 2.4 to 3.5 s allows for frame timing around two and a half seconds.
                Assert.InRange(watch.Elapsed.TotalSeconds, 2.4, 3.5);
            });
        }
    }
}
