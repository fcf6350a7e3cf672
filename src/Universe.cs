using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;

namespace Shooter
{
    /// <summary>
    /// The game world: the physics world and every entity in it. Positions handed to it are in
    /// physics units. Entities are destroyed from timer threads too, so a destroyed entity is only
    /// marked here and leaves the world on the game thread, before the next physics step.
    /// </summary>
    public class Universe
    {
        static Universe mInstance;

        public static World World;

        ContentManager mContent;
        List<Entity> mEntities = new List<Entity>();
        List<Entity> mDestroyed = new List<Entity>();
        List<Ship> mShips = new List<Ship>();

        public Player Player { get; private set; }
        public Camera Camera { get; private set; }
        public Mothership Mothership { get; private set; }

        /// <summary>
        /// The player and the live enemies.
        /// </summary>
        public List<Ship> Ships
        {
            get { return mShips; }
        }

        public static Universe GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new Universe();
            }
            return mInstance;
        }

        /// <summary>
        /// Builds the world: the camera centred on the viewport, the mothership at the origin and
        /// the player, which places itself beside it.
        /// </summary>
        public void LoadContent(ContentManager content, Viewport viewport)
        {
            mContent = content;
            World = new World(Vector2.Zero);
            Camera = new Camera(viewport.Width / 2, viewport.Height / 2);
            Mothership = new Mothership(Vector2.Zero, World);
            Spawn(Mothership);
            Player = new Player(Vector2.Zero, World);
            Spawn(Player);
        }

        public void Spawn(Entity entity)
        {
            entity.LoadContent(mContent);
            mEntities.Add(entity);
            if (entity is Ship)
            {
                mShips.Add(entity as Ship);
            }
        }

        public void Destroy(Entity entity)
        {
            lock (mDestroyed)
            {
                if (entity.mAlive)
                {
                    entity.mAlive = false;
                    mDestroyed.Add(entity);
                }
            }
        }

        public void CreateMetal(Vector2 position, int units, Vector2 force)
        {
            Spawn(new Metal(position, World, units, force));
        }

        public void CreateBullet(Vector2 position, Vector2 direction, Entity owner, int strength)
        {
            Spawn(new Bullet(position, direction, World, owner, strength));
        }

        public void CreateMissile(Vector2 position, Vector2 direction, Entity owner, int strength, float rotationRate)
        {
            Spawn(new Missile(position, direction, World, owner, strength, rotationRate));
        }

        public void CreateExplosion(Vector2 position)
        {
            Spawn(new Explosion(position, World));
        }

        public void CreateTeleport(Vector2 position)
        {
            Spawn(new Teleport(position, World));
        }

        public void Update(GameTime gameTime)
        {
            RemoveDestroyed();
            World.Step((float)gameTime.ElapsedGameTime.TotalSeconds);
            // Counted each pass, as an update may spawn more entities.
            for (int i = 0; i < mEntities.Count; i++)
            {
                mEntities[i].Update(gameTime);
            }
            RemoveDestroyed();
            Camera.Update(gameTime, Player.Position);
        }

        void RemoveDestroyed()
        {
            lock (mDestroyed)
            {
                foreach (Entity entity in mDestroyed)
                {
                    mEntities.Remove(entity);
                    mShips.Remove(entity as Ship);
                    World.RemoveBody(entity.Body);
                }
                mDestroyed.Clear();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch batch)
        {
            foreach (Entity entity in mEntities)
            {
                entity.Draw(gameTime, batch);
            }
        }
    }
}
