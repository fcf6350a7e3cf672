using System.Threading;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shooter.Tests
{
    [Collection("Game")]
    public class ShopTests
    {
        readonly GameFixture mGame;

        public ShopTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// Presses the keys one after the other on the HUD, each released before the next.
        /// </summary>
        void Press(params Keys[] keys)
        {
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
                mGame.Frames(1);
                Assert.True(player.CanBuy);

                player.Metal = 70;
                int maxHealth = player.MaxHealth;
                int capacity = player.TractorBeamCapacity;
                float interval = player.Weapon.FireInterval;
                Press(Keys.B, Keys.D1);
                Assert.Equal(20, player.Metal);
                Assert.Equal(maxHealth + 2, player.MaxHealth);

                // 20 metal buys neither the beam (40) nor the gun (60).
                Press(Keys.D2, Keys.D3);
                Assert.Equal(20, player.Metal);
                Assert.Equal(capacity, player.TractorBeamCapacity);
                Assert.Equal(interval, player.Weapon.FireInterval);

                player.Metal = 100;
                Press(Keys.D2, Keys.D3);
                Assert.Equal(0, player.Metal);
                Assert.Equal(capacity + 1, player.TractorBeamCapacity);
                Assert.Equal(interval * 0.75f, player.Weapon.FireInterval);

                // B closes it.
                player.Metal = 50;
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
                Press(Keys.B, Keys.D1);
                Assert.Equal(100, player.Metal);
                Assert.Equal(maxHealth, player.MaxHealth);
            });
        }
    }
}
