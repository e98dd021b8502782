using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PencilWars
{
    /// <summary>
    /// Starts the game: sets up the window and the singleton components, loads the sounds, and
    /// runs the gameplay screen, starting a new match each time it signals game over.
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        internal GameplayScreen gameplayScreen;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void Initialize()
        {
            InputHandler.Initialize(this);
            AudioManager.Initialize(this);
            CollisionDetection.Initialize(this);
            CollisionDetection.GameplayBounds = new Rectangle(0, 110, 800, 490);
            Line.Initialize(this);

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Powerup.Content = Content;
            AudioManager.LoadSounds();

            gameplayScreen = new GameplayScreen(this, Content, GameplayScreen_Event, spriteBatch);
        }

        /// <summary>
        /// Raised by the gameplay screen after game over: a new match starts.
        /// </summary>
        private void GameplayScreen_Event(object sender, EventArgs e)
        {
            gameplayScreen.ResetGame();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            gameplayScreen.HandleInput(InputHandler.Instance);
            gameplayScreen.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);

            spriteBatch.Begin();
            gameplayScreen.Draw(spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
