using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Shooter.Tests
{
    [Collection("Game")]
    public class GameTests
    {
        readonly GameFixture mGame;

        public GameTests(GameFixture game)
        {
            mGame = game;
        }

        static Vector2 SpawnPoint(Universe universe)
        {
            return universe.Mothership.Body.Position + new Vector2(-0.5f, 4);
        }

        [Fact]
        public void StartsAtTheSpawnPointFrozenWhileTheCameraPansThereFromTheOrigin()
        {
            Vector2 spawn = SpawnPoint(mGame.Universe);
            Assert.Equal(spawn, mGame.StartPosition);
            Assert.True(mGame.StartFrozen);
            Assert.True(mGame.StartGodMode);
            // A few frames into the 1.5 s pan, the camera looks at a point just off the origin,
            // on the way to the spawn point.
            float along = Vector2.Dot(mGame.StartCameraTarget, spawn * 64) / (spawn * 64).LengthSquared();
            Assert.InRange(along, 0.01f, 0.1f);
            Assert.Equal(0, mGame.StartCameraTarget.X * spawn.Y - mGame.StartCameraTarget.Y * spawn.X, 2);
        }

        [Fact]
        public void TheEngineFliesThePlayerAndTheCameraFollows()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                // Past any camera pan.
                mGame.Frames(100);
                Player player = mGame.Player;
                player.Body.LinearVelocity = Vector2.Zero;
                Vector2 start = player.Position;
                for (int i = 0; i < 30; i++)
                {
                    player.Engine.ThrusterOutput = 1f;
                    player.Engine.Thrust(-Vector2.UnitX);
                    mGame.Frames(1);
                }
                Assert.True(player.Position.X < start.X - 20, "the player did not fly left");
                Camera camera = mGame.Universe.Camera;
                Assert.Equal(camera.ScreenCenter - player.Position, camera.CameraPosition);
            });
        }

        [Fact]
        public void ABulletDamagesAnEnemyAndASecondKillsItScatteringMetal()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                player.IsGodMode = true;
                Enemy enemy = mGame.SpawnEnemy(new Vector2(2.5f, 0));
                int metal = player.Metal;

                FireAt(player, enemy);
                mGame.FramesUntil(() => enemy.Health < 2, 60);
                Assert.Equal(1, enemy.Health);
                Assert.True(enemy.Alive);

                FireAt(player, enemy);
                mGame.FramesUntil(() => !enemy.Alive, 60);
                mGame.Frames(1);
                Assert.DoesNotContain(enemy, mGame.Universe.Ships);
                // The dropped metal is drawn in by the tractor beam and picked up.
                mGame.FramesUntil(() => player.Metal > metal + 10, 300);
            });
        }

        [Fact]
        public void AnExplosionsRingGrowsFromWhereItGoesOff()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                // Clear of the ship, which the view centres on.
                Vector2 at = mGame.Player.Body.Position + new Vector2(4, 0);
                mGame.Universe.CreateExplosion(at);
                FramesWithoutEnemies(30, () => false);
                Point centre = (at * 64 + mGame.Universe.Camera.CameraPosition).ToPoint();
                // Half a second in, the white ring is half its 128 pixels wide. Its particles have
                // no blue, so they hide none of it, only dim it.
                int ring = mGame.CountPixels(new Rectangle(centre.X - 64, centre.Y - 64, 128, 128), c => c.B > 0);
                Assert.InRange(ring, 64 * 64 / 2, 68 * 68);
            });
        }

        [Fact]
        public void TeleportsShotsExplosionsMetalAndEnemiesAreLetGoOnceDestroyed()
        {
            WeakReference[] destroyed = null;
            mGame.Run(() =>
            {
                mGame.Quiet();
                destroyed = SpawnWhatIsDestroyed();
                // The metal goes last: it starts to fade after 10 s, for 1.5 s.
                FramesWithoutEnemies(900, () => destroyed.All(entity => !((Entity)entity.Target).Alive));
                mGame.Frames(1);
            });
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.Empty(destroyed.Where(entity => entity.IsAlive).Select(entity => entity.Target.GetType().Name));
        }

        /// <summary>
        /// Spawns, away from the player, a teleport, a shot, an explosion and a metal drop, which
        /// destroy themselves, and a searching enemy, which the frames take out. Only weak
        /// references come back, so that nothing here keeps them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        WeakReference[] SpawnWhatIsDestroyed()
        {
            Vector2 at = mGame.Player.Body.Position;
            Entity[] entities =
            {
                new Teleport(at + new Vector2(5, 0), Universe.World),
                new Bullet(at + new Vector2(0, -5), -Vector2.UnitY, Universe.World, mGame.Player, 20),
                new Explosion(at + new Vector2(-5, 0), Universe.World),
                new Metal(at + new Vector2(20, 0), Universe.World, 1, Vector2.Zero),
                new Enemy(at + new Vector2(30, 0), Universe.World),
            };
            foreach (Entity entity in entities)
            {
                mGame.Universe.Spawn(entity);
            }
            return entities.Select(entity => new WeakReference(entity)).ToArray();
        }

        void FireAt(Player player, Enemy enemy)
        {
            mGame.FramesUntil(() => player.Weapon.CanFire(), 120);
            player.Direction = Vector2.Normalize(enemy.Body.Position - player.Body.Position);
            player.Weapon.Fire();
        }

        [Fact]
        public void AMissileTurnsTowardsAnEnemyWithinReach()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                player.IsGodMode = true;
                // Off the line of fire: a shot that flew straight would pass it by.
                Enemy enemy = mGame.SpawnEnemy(new Vector2(4f, -1.6f));
                mGame.FramesUntil(() => player.SecondaryWeapon.CanFire(), 120);
                player.Direction = Vector2.UnitX;
                player.SecondaryWeapon.Fire();
                mGame.FramesUntil(() => enemy.Health < 2, 90);
            });
        }

        [Fact]
        public void TheSpawnerBringsAnEnemyEveryFourSeconds()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                // Quiet may have run long enough for one to come already: count from there.
                int enemies = mGame.Enemies.Length;
                mGame.FramesUntil(() => mGame.Enemies.Length == enemies + 1, 250);
                mGame.Frames(235);
                Assert.Equal(enemies + 1, mGame.Enemies.Length);
                mGame.Frames(10);
                Assert.Equal(enemies + 2, mGame.Enemies.Length);
            });
        }

        [Fact]
        public void AnEnemyWithinReachChasesAndFiresAtThePlayer()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                mGame.FramesUntil(() => !player.Frozen, 120);
                player.IsGodMode = false;
                int health = player.Health;
                Enemy enemy = mGame.SpawnEnemy(new Vector2(4f, 0));
                mGame.FramesUntil(() => player.Health < health, 60);
                Assert.True((enemy.Position - player.Position).Length() < 4 * 64, "the enemy did not close in");
                player.IsGodMode = true;
            });
        }

        [Fact]
        public void EnemiesBounceOffThePlayer()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                player.IsGodMode = true;
                Enemy enemy = mGame.SpawnEnemy(new Vector2(2f, 0));
                enemy.Body.LinearVelocity = new Vector2(-6f, 0);
                float closest = float.MaxValue;
                for (int i = 0; i < 30; i++)
                {
                    mGame.Frames(1);
                    closest = System.Math.Min(closest, (enemy.Body.Position - player.Body.Position).Length());
                }
                // The hulls' radii are 0.5 and 0.4.
                Assert.InRange(closest, 0.85f, 1.5f);
                Assert.True(player.Body.LinearVelocity.X < 0, "the player was not pushed");
            });
        }

        [Fact]
        public void APlayerTouchingAMothershipPartPullsItAlong()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                // The part's radius is 2.5 and the hull's 0.4: they overlap.
                MothershipPart part = new MothershipPart(player.Body.Position + new Vector2(2.7f, 0), Universe.World);
                mGame.Universe.Spawn(part);
                Vector2 start = part.Body.Position;
                mGame.Frames(30);
                part.Destroy();
                Assert.True(part.Body.Position.X < start.X - 0.01f, "the part was not pulled");
            });
        }

        [Fact]
        public void MetalTouchingTheHullIsPickedUpAndTheBeamHoldsNoMoreThanItsCapacity()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                int metal = player.Metal;
                mGame.Universe.CreateMetal(player.Body.Position, 3, Vector2.Zero);
                mGame.Frames(1);
                Assert.Equal(metal + 3, player.Metal);

                for (int i = 0; i < 4; i++)
                {
                    mGame.Universe.CreateMetal(player.Body.Position + new Vector2(2f, i * 0.4f - 0.6f), 1, Vector2.Zero);
                }
                mGame.Frames(1);
                Assert.Equal(player.TractorBeamCapacity, player.beamingMetalList.Count);
            });
        }

        [Fact]
        public void DeathDropsHalfTheMetalAndRespawnsWithFullHealth()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                Vector2 spawn = SpawnPoint(mGame.Universe);
                player.Body.Position = spawn;
                player.Body.LinearVelocity = Vector2.Zero;
                player.Metal = 40;
                player.IsGodMode = false;

                player.TakeDamage(player.Health);

                Assert.Equal(player.MaxHealth, player.Health);
                Assert.Equal(0, player.Metal);
                Assert.Equal(spawn, player.Body.Position);
                Assert.True(player.Frozen);
                Assert.True(player.IsGodMode);
                // Having died on the spawn point, the player picks its dropped half up at once.
                mGame.Frames(1);
                Assert.Equal(20, player.Metal);
            });
        }

        [Fact]
        public void DockedAtTheMothershipADamagedPlayerHealsOneEvery181UpdatesUpToItsMaxHealth()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                // Regeneration stops with the buying window, 200 ms after the last contact.
                Thread.Sleep(300);
                Player player = mGame.Player;
                player.Health = player.MaxHealth;
                player.IsGodMode = false;
                player.TakeDamage(1);
                player.Body.Position = mGame.Universe.Mothership.Body.Position;
                int frames = FramesWithoutEnemies(600, () => player.Health == player.MaxHealth);
                Assert.Equal(player.MaxHealth, player.Health);
                // A frame that stalls past the 200 ms window starts the countdown again: the heal
                // can come later, never sooner.
                Assert.True(frames >= 181, "healed after " + frames + " updates");
                FramesWithoutEnemies(181, () => false);
                Assert.Equal(player.MaxHealth, player.Health);
                player.IsGodMode = true;
            });
        }

        /// <summary>
        /// Runs frames until the condition holds, at most maxFrames, taking each enemy out as it
        /// comes so that none hurts the player; returns how many ran.
        /// </summary>
        int FramesWithoutEnemies(int maxFrames, Func<bool> condition)
        {
            int frames = 0;
            for (; frames < maxFrames && !condition(); frames++)
            {
                foreach (Enemy enemy in mGame.Enemies)
                {
                    enemy.Destroy();
                }
                mGame.Frames(1);
            }
            return frames;
        }
    }
}
