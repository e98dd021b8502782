using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace PencilWars
{
    /// <summary>
    /// A player's game piece: raises input events from mouse state, slides with drag inside the
    /// gameplay bounds, and swaps textures on collision or power-up.
    /// </summary>
    class Piece
    {
        #region Event Handlers
        public delegate void EventHandler(Piece sender, System.EventArgs e);
        public event EventHandler Clicked;
        public event EventHandler Released;
        public event EventHandler Collision;
        public event EventHandler MouseDown;

        private InputHandler inputHandler;
        #endregion

        #region Properties
        public Owner Owner { get; set; }
        public int Points { get; set; }
        public bool Visible { get; set; }
        public Point Position { get; set; }
        public bool Moving { get; set; }
        public bool Collided { get; set; }
        #endregion

        #region Fields
        private Texture2D defaultTexture;
        private Texture2D hitTexture;
        private Texture2D currentTexture;
        private bool wasClickedOn;

        //Movement Fields
        private float baseSpeed = 2f;
        private float drag = 0.965f;
        private Vector2 velocity = Vector2.Zero;
        private Vector2 acceleration = Vector2.Zero;

        private int lengthOfTime, moveXDistance, moveYDistance;
        private bool noCollision = false;
        private bool constantVelocity = false;
        private bool boostEnabled = false;
        private int boostAmount = 1;

        public Color[] textureData;
        public Rectangle textureRectangle;
        #endregion

        #region Constructor
        public Piece(Owner player, ContentManager content)
        {
            inputHandler = InputHandler.Instance;

            this.Owner = player;

            defaultTexture = content.Load<Texture2D>("Circle");
            hitTexture = content.Load<Texture2D>("CircleHit");

            //Load the texture data into an array of colors, each cell giving information for a single pixel
            textureData = new Color[defaultTexture.Width * defaultTexture.Height];
            defaultTexture.GetData(textureData);

            Reset();
        }
        #endregion

        #region Methods
        public void Update(GameTime time)
        {
            if (!Visible)
                return;

            //Update a rectangle around the piece to assist in collision detection
            textureRectangle = new Rectangle(Position.X - (currentTexture.Width / 2), Position.Y - (currentTexture.Height / 2), currentTexture.Width, currentTexture.Height);

            //Check if the mouse is over the piece
            if (inputHandler.currentMousePosition.X >= Position.X - (currentTexture.Width / 2) &&
                inputHandler.currentMousePosition.X <= Position.X + (currentTexture.Width / 2) &&
                inputHandler.currentMousePosition.Y >= Position.Y - (currentTexture.Height / 2) &&
                inputHandler.currentMousePosition.Y <= Position.Y + (currentTexture.Height / 2))
            {
                //Release over the piece is checked first as this action has priority over the press check below
                if (!inputHandler.isLMBDown && inputHandler.previousMouseState.LeftButton == ButtonState.Pressed)
                {
                    //Left mouse button released over the piece, piece clicked
                    wasClickedOn = false;
                    if (Clicked != null)
                        Clicked(this, new EventArgs());
                }
                else
                    if (inputHandler.isLMBDown && inputHandler.previousMouseState.LeftButton == ButtonState.Released)
                    {
                        wasClickedOn = true;

                        if (MouseDown != null)
                            MouseDown(this, new EventArgs());
                    }
            }
            else if (wasClickedOn && !inputHandler.isLMBDown && inputHandler.previousMouseState.LeftButton == ButtonState.Pressed)
            {
                //Left mouse button has been dragged off the piece and released, piece placed
                wasClickedOn = false;
                if (Released != null)
                    Released(this, new EventArgs());
            }

            if (Moving)
            {
                // Displacement scales with the frame's elapsed milliseconds and is truncated to
                // whole pixels, so small velocities on short frames move nothing.
                Point newPosition = new Point(
                    Position.X + (int)(velocity.X * time.ElapsedGameTime.Milliseconds),
                    Position.Y + (int)(velocity.Y * time.ElapsedGameTime.Milliseconds) );

                //Check if the new position is within the bounds of the gameplay area
                if ( newPosition.X < CollisionDetection.GameplayBounds.Left ||
                    newPosition.X > CollisionDetection.GameplayBounds.Right ||
                    newPosition.Y < CollisionDetection.GameplayBounds.Top ||
                    newPosition.Y > CollisionDetection.GameplayBounds.Bottom )
                {
                    //Bounce the piece off the bounds when boosted, otherwise stop it
                    if (boostEnabled)
                    {
                        // A bounce ends Accuracy's constant speed, so drag still stops the piece.
                        constantVelocity = false;

                        // Only the axis that left the bounds is reversed, so a corner hit reverses
                        // both. The piece keeps its old position this frame.
                        if (newPosition.X < CollisionDetection.GameplayBounds.Left ||
                            newPosition.X > CollisionDetection.GameplayBounds.Right)
                            velocity.X = velocity.X * -1;
                        if (newPosition.Y < CollisionDetection.GameplayBounds.Top ||
                            newPosition.Y > CollisionDetection.GameplayBounds.Bottom)
                            velocity.Y = velocity.Y * -1;
                    }
                    else
                        velocity = Vector2.Zero;

                }
                else
                {
                    //otherwise move the piece
                    Position = newPosition;

                    // Drag only applies on frames that actually move; at 0.965 per frame, a speed
                    // of 1.0 falls below the 0.1 stop threshold after about 65 moving frames.
                    if (!constantVelocity)
                    {
                        //drag each time in case the piece's power up ran out
                        velocity.X *= drag;
                        velocity.Y *= drag;
                    }
                }

                //If piece is slow enough, stop moving
                //(a better motion method could fix this, although XNA provides massive inconsistency in frame times causing unnatural motion)
                if (velocity.X < 0.1f && velocity.X > -0.1f && velocity.Y < 0.1f && velocity.Y > -0.1f)
                {
                    Moving = false;
                    velocity = Vector2.Zero;
                }
            }

            if (Collided)
            {
                // This early return also skips the Collision event, so breakthrough pieces never
                // raise it.
                if (noCollision)//Piece being used in Breakthrough Power up, don't change the texture or stop the piece
                    return;

                currentTexture = hitTexture;
                Moving = false;

                if (Collision != null)
                    Collision(this, new EventArgs());
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!Visible)
                return;

            //Draw the current texture
            spriteBatch.Draw(currentTexture, new Vector2(Position.X - (currentTexture.Width / 2), Position.Y - (currentTexture.Height / 2)), Color.White);
        }

        /// <summary>
        /// The pixel array is rebuilt whenever the texture changes so collision tests match what is
        /// drawn.
        /// </summary>
        public void RevertToDefaultTexture()
        {
            currentTexture = defaultTexture;

            //Update the pixel data array, for pixel perfect collision detection
            textureData = new Color[currentTexture.Width * currentTexture.Height];
            currentTexture.GetData(textureData);
        }

        /// <summary>
        /// Clears power-up flags and the boost multiplier, so a later launch starts unboosted.
        /// </summary>
        public void Reset()
        {
            Points = 1;

            RevertToDefaultTexture();
            Visible = false;
            wasClickedOn = false;
            Moving = false;
            Collided = false;

            constantVelocity = false;
            boostEnabled = false;
            noCollision = false;
            boostAmount = 1;
        }

        public void ApplyPowerup(Powerup powerup)
        {
            // The texture and pixel data change for every power-up type, including types that
            // change nothing else.
            currentTexture = powerup.GetTexture();

            //Update pixel data array to new texture
            textureData = new Color[currentTexture.Width * currentTexture.Height];
            currentTexture.GetData(textureData);

            switch (powerup.Type)
            {
                case PowerupType.Bonus:
                    BonusPowerup bonus = powerup as BonusPowerup;
                    if (powerup != null)
                    {
                        Points = bonus.Points;
                    }
                    break;
                case PowerupType.Accuracy:
                    AccuracyPowerup accuracy = powerup as AccuracyPowerup;
                    if (powerup != null)
                    {
                        constantVelocity = accuracy.constantVelocity;
                    }
                    break;
                case PowerupType.Breakthrough:
                    BreakthroughPowerup breakthrough = powerup as BreakthroughPowerup;
                    if (powerup != null)
                    {
                        boostEnabled = breakthrough.boostEnabled;
                        boostAmount = breakthrough.boostAmount;
                        noCollision = breakthrough.noCollision;
                    }
                    break;
                case PowerupType.Growth:
                    break;
                case PowerupType.None:
                    break;
            }
        }

        /// <summary>
        /// Must be called before Moving is set, as Update only applies the stored velocity.
        /// </summary>
        public void SetMoveAmount(int X, int Y, int time)
        {
            //Used to give the piece its initial value for motion, new velocity must be calculated every frame with drag

            moveXDistance = X;
            moveYDistance = Y;
            lengthOfTime = time;

            // Velocity is distance per millisecond scaled by speed and boost; e.g. a drag of 100
            // px over 200 ms at base speed 2 with no boost gives 2 * 0.5 = 1.0. A time of zero
            // makes the float division produce infinity or NaN.
            velocity.X = (baseSpeed * boostAmount) * ((float)moveXDistance / (float)time);
            velocity.Y = (baseSpeed * boostAmount) * ((float)moveYDistance / (float)time);
        }
        #endregion
    }
}
