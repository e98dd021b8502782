/*
 * Hosts one match as a screen. The constructor loads the background and builds and initializes the
 * game. Update passes each frame to the game and, once the game reaches the game-over state, waits
 * a little over a second before raising the screen event given to the base class. Draw paints the
 * background first so the game draws on top of it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PencilWars
{
    class GameplayScreen : Screen
    {
        /// <summary>
        /// Milliseconds spent in the game-over state. Update counts it up and ResetGame zeroes it,
        /// so a new match waits the full second again.
        /// </summary>
        int gameOverDelay;

        public PencilWarsGame pencilWars { get; set; }
        private Sprite gameplayBackground;

        public GameplayScreen(Game game, ContentManager content, EventHandler screenEvent, SpriteBatch spriteBatch)
            : base(screenEvent)
        {
            gameplayBackground = new Sprite();
            gameplayBackground.LoadContent(content, "GameplayBackground");
            pencilWars = new PencilWarsGame(game, content);
            pencilWars.Initialize();
            // The game draws its markers and buttons through this batch.
            pencilWars.SpriteBatch = spriteBatch;
            gameOverDelay = 0;
        }

        // Updates the state of this Gameplay Screen. <see cref="Screen"/>
        public override void Update(GameTime time)
        {
            if (pencilWars != null)
            {
                pencilWars.Update(time);
            }

            if (pencilWars.State == GameState.GameOver)
            {
                // Example: at 60 frames per second each frame adds 16 ms, so the total first
                // passes 1000 on the 63rd frame after game over (63 × 16 = 1008).
                gameOverDelay += time.ElapsedGameTime.Milliseconds;
                if (gameOverDelay > 1000)
                {
                    _screenEvent.Invoke(this, new EventArgs());
                }
            }

            base.Update(time);
        }

        public void ResetGame()
        {
            gameOverDelay = 0;
            pencilWars.ResetGame();
        }

        /// <summary>
        /// Checks for any actions the player has inputted that are applicable to this screen.
        /// </summary>
        /// <param name="input">The Input Handler handling the player's input.</param>
        public override void HandleInput(InputHandler input)
        {
            base.HandleInput(input);
        }

        public override void Draw(SpriteBatch batch)
        {
            gameplayBackground.Draw(batch);

            //Draw the Screen's components:
            if (pencilWars != null)
            {
                pencilWars.Draw(batch);
            }

            base.Draw(batch);
        }
    }
}
