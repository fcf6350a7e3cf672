/*
 * Sets up and runs one game: on load it reads the sounds, makes the HUD and builds the universe
 * with its camera, mothership and player. It then makes the enemy spawner and loads the HUD, both
 * of which need those objects. Each frame updates the universe, then the spawner, then the HUD,
 * and draws the world before the HUD.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shooter
{
    /// <summary>
    /// Runs the game: builds the universe, the enemy spawner and the HUD, and steps and draws them
    /// every frame.
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Set by the constructor, so the objective manager can reach the running game's HUD.
        /// </summary>
        public static Game1 Instance;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        HUD hud;
        EnemySpawner enemySpawner;

        public HUD HUD
        {
            get { return hud; }
        }

        public Game1()
        {
            Instance = this;
            graphics = new GraphicsDeviceManager(this);
            // The HUD writes its key hints at y = 720.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            // The player aims with the mouse.
            IsMouseVisible = true;
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            SoundManager.Instance.LoadContent(Content);
            hud = new HUD();

            Universe universe = Universe.GetInstance();
            universe.LoadContent(Content, GraphicsDevice.Viewport);
            // Must follow Universe.LoadContent, which is where the camera, player and mothership
            // are made.
            enemySpawner = new EnemySpawner(universe.Camera);
            hud.LoadContent(Content, universe.Player, universe.Mothership);
        }

        protected override void Update(GameTime gameTime)
        {
            Universe.GetInstance().Update(gameTime);
            enemySpawner.Update(gameTime);
            hud.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Only the world is drawn with the camera's View, and the HUD is drawn after this
            // batch ends.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, Universe.GetInstance().Camera.View);
            Universe.GetInstance().Draw(gameTime, spriteBatch);
            spriteBatch.End();

            hud.Draw(spriteBatch);
            base.Draw(gameTime);
        }
    }
}
