/*
 * Polls the mouse once per game Update as a single registered component, and hands the result out
 * through public fields that other code reads and can overwrite between updates. Each Update moves
 * the last state into previousMouseState before polling, so a press or a release shows up by
 * comparing the two. On the press frame it notes the position and game time. On the release frame
 * it turns them into a drag vector and a held time, which keep their values until the next
 * release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PencilWars
{
    /// <summary>
    /// Singleton component reading the mouse once a frame: its position, the left button, the
    /// state of the frame before, and on the frame the left button is released, how far and how
    /// long it was dragged.
    /// </summary>
    class InputHandler : Microsoft.Xna.Framework.GameComponent
    {
        #region Singleton
        static InputHandler inputHandler = null;
        public static InputHandler Instance
        {
            get
            {
                return inputHandler;
            }
        }
        #endregion

        #region Fields
        public Point currentMousePosition;
        public bool isLMBDown;
        public MouseState previousMouseState;
        public Point lmbDragAmount;
        public int lmbDownTime;

        private MouseState currentMouseState;
        private Point lmbDownPosition;
        private double lmbDownStart;
        #endregion

        #region Constructor
        private InputHandler(Game game)
            : base(game)
        {
        }
        #endregion

        #region Methods
        public static void Initialize(Game game)
        {
            inputHandler = new InputHandler(game);
            game.Components.Add(inputHandler);
        }

        public override void Update(GameTime gameTime)
        {
            // On the first Update the previous state is the default MouseState, whose left button
            // reads as released.
            previousMouseState = currentMouseState;
            currentMouseState = Mouse.GetState();

            currentMousePosition = currentMouseState.Position;
            isLMBDown = currentMouseState.LeftButton == ButtonState.Pressed;

            if (isLMBDown && previousMouseState.LeftButton == ButtonState.Released)
            {
                lmbDownPosition = currentMousePosition;
                lmbDownStart = gameTime.TotalGameTime.TotalMilliseconds;
            }
            else if (!isLMBDown && previousMouseState.LeftButton == ButtonState.Pressed)
            {
                // For example, down at (100, 300) and up at (125, 350) gives (25, 50).
                lmbDragAmount = currentMousePosition - lmbDownPosition;
                lmbDownTime = (int)(gameTime.TotalGameTime.TotalMilliseconds - lmbDownStart);
            }

            base.Update(gameTime);
        }
        #endregion
    }
}
