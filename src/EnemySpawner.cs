/*
 * Counts game time down from a four-second cooldown. Each time it runs out, it places a new Enemy
 * at a uniformly random point in a 25 by 25 square starting at the origin, and creates a teleport
 * effect at that same point.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Shooter
{
    public class EnemySpawner
    {
        float mEnemySpawnCooldown = 4.0f;
        float mEnemySpawnCooldownTimer;
        Random mRandom;
        SpawnArea mRandomSpawnArea;
        Camera mCam;

        public EnemySpawner(Camera cam)
        {
            mEnemySpawnCooldownTimer = mEnemySpawnCooldown;
            mRandom = new Random();
            mCam = cam;
            mRandomSpawnArea = new SpawnArea(new Vector2(0, 0), new Vector2(25, 25));
        }

        public void Update(GameTime Delta)
        {
            mEnemySpawnCooldownTimer -= (float)Delta.ElapsedGameTime.TotalSeconds;
            if (mEnemySpawnCooldownTimer < 0.0f) {
                SpawnEnemy();
                // Resetting to the full cooldown drops any overshoot, so at 60 frames per second a
                // spawn happens every 241 frames, about 4.02 seconds.
                mEnemySpawnCooldownTimer = mEnemySpawnCooldown;
            }
        }
        void SpawnEnemy()
        {
            Vector2 pos = RandVect(mRandomSpawnArea.Min, mRandomSpawnArea.Max);
			Universe.GetInstance().Spawn(new Enemy(pos, Universe.World));
			Universe.GetInstance().CreateTeleport(pos);
        }

        Vector2 RandVect(Vector2 min, Vector2 max)
        {
            Vector2 result = Vector2.Zero;
            // Each axis uses its own random fraction in [0, 1), so X and Y are independent and Max
            // itself is never reached.
            result.X = MathHelper.Lerp(min.X, max.X, (float)mRandom.NextDouble());
            result.Y = MathHelper.Lerp(min.Y, max.Y, (float)mRandom.NextDouble());
            return result;
        }

        public struct SpawnArea
        {
            public Vector2 Min;
            public Vector2 Max;
            public SpawnArea(Vector2 min, Vector2 max)
            {
                Min = min;
                Max = max;
            }
        }
    }
}
