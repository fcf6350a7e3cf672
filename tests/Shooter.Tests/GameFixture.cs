using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Xunit;

namespace Shooter.Tests
{
    /// <summary>
    /// The real game, one for the whole run, on a thread of its own (its window and graphics
    /// belong to the thread that made them). Tests hand it work with Run; a frame is one update
    /// of 1/60 s of game time and one draw, about as long in real time, as the game's timers count
    /// real time.
    /// </summary>
    public class GameFixture : IDisposable
    {
        class TestGame : Game1
        {
            TimeSpan mTotal;

            public void Frame()
            {
                TimeSpan step = TimeSpan.FromSeconds(1 / 60.0);
                mTotal += step;
                GameTime time = new GameTime(mTotal, step);
                Update(time);
                Draw(time);
                Thread.Sleep(15);
            }
        }

        readonly BlockingCollection<Action> mWork = new BlockingCollection<Action>();
        readonly Thread mThread;
        TestGame mGame;

        public Vector2 StartPosition;
        public Vector2 StartCameraTarget;
        public bool StartFrozen;
        public bool StartGodMode;

        public GameFixture()
        {
            // The game's timers tick on the thread pool, where the test run blocks threads of its
            // own (Run waits on one): with no thread free, a tick would come late.
            ThreadPool.SetMinThreads(16, 16);
            mThread = new Thread(() =>
            {
                using (mGame = new TestGame())
                {
                    foreach (Action work in mWork.GetConsumingEnumerable())
                    {
                        work();
                    }
                }
            });
            // The teardown can hang in the graphics driver: a background thread lets the run end.
            mThread.IsBackground = true;
            mThread.Start();
            Run(() =>
            {
                // The first frame loads the content and builds the universe.
                mGame.RunOneFrame();
                Frames(2);
                StartPosition = Player.Body.Position;
                StartCameraTarget = Universe.Camera.ScreenCenter - Universe.Camera.CameraPosition;
                StartFrozen = Player.Frozen;
                StartGodMode = Player.IsGodMode;
            });
        }

        public Universe Universe
        {
            get { return Universe.GetInstance(); }
        }

        public Player Player
        {
            get { return Universe.Player; }
        }

        public Enemy[] Enemies
        {
            get { return Universe.Ships.OfType<Enemy>().ToArray(); }
        }

        /// <summary>
        /// Runs the work on the game's thread and waits for it; what it throws is thrown here.
        /// </summary>
        public void Run(Action work)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            mWork.Add(() =>
            {
                try
                {
                    work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                mGame.Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds, at most maxFrames of them.
        /// </summary>
        public void FramesUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                mGame.Frame();
            }
            Assert.True(condition(), "the condition did not come true in " + maxFrames + " frames");
        }

        /// <summary>
        /// Counts the pixels within the area of the frame last drawn that match.
        /// </summary>
        public int CountPixels(Rectangle area, Func<Color, bool> match)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            Game1.Instance.GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            return pixels.Count(match);
        }

        /// <summary>
        /// Takes the enemies out, stops the player where no enemy spawns and the mothership is out
        /// of reach, and lets the beam pull in what it holds, so that nothing comes between a test
        /// and what it looks at.
        /// </summary>
        public void Quiet()
        {
            foreach (Enemy enemy in Enemies)
            {
                enemy.Destroy();
            }
            Player.Body.Position = new Vector2(-0.5f, -11);
            Player.Body.LinearVelocity = Vector2.Zero;
            Frames(1);
            FramesUntil(() => Player.beamingMetalList.Count == 0, 300);
        }

        public Enemy SpawnEnemy(Vector2 offsetFromPlayer)
        {
            Enemy enemy = new Enemy(Player.Body.Position + offsetFromPlayer, Universe.World);
            Universe.Spawn(enemy);
            return enemy;
        }

        public void Dispose()
        {
            mWork.CompleteAdding();
            mThread.Join(TimeSpan.FromSeconds(10));
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
