/*
 * Draws a texture centred on a given position and turns a left-button release over it into a
 * Clicked event. Update reads the pointer from the shared InputHandler instance, so it sees this
 * frame's mouse only after that component has updated. It picks one of three textures each frame,
 * and returns early while disabled, which leaves the texture as it was. A toggling button flips
 * isToggled on each click.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PencilWars
{
    /// <summary>
    /// A clickable button centred on its position. While enabled it shows its hover texture under
    /// the mouse and, when it toggles, its selected texture while toggled; a left button release
    /// over it is a click.
    /// </summary>
    class Button
    {
        public event EventHandler Clicked;

        public Owner Owner { get; set; }
        public bool Enabled { get; set; }
        public bool isToggled;

        private Texture2D defaultTexture, hoverTexture, selectedTexture, currentTexture;
        private Rectangle bounds;
        private bool toggles;

        public Button(string texture, string hoverTexture, string selectedTexture, Vector2 position, Game game, bool toggles, Owner owner)
        {
            defaultTexture = game.Content.Load<Texture2D>(texture);
            this.hoverTexture = game.Content.Load<Texture2D>(hoverTexture);
            this.selectedTexture = game.Content.Load<Texture2D>(selectedTexture);
            currentTexture = defaultTexture;

            // The position minus half the texture size gives the top-left corner. For example, a
            // 100x40 texture at (200, 80) covers x 150 to 250 and y 60 to 100.
            bounds = new Rectangle((int)position.X - defaultTexture.Width / 2, (int)position.Y - defaultTexture.Height / 2,
                defaultTexture.Width, defaultTexture.Height);
            this.toggles = toggles;
            Owner = owner;
        }

        public void Update()
        {
            if (!Enabled)
                return;

            InputHandler input = InputHandler.Instance;
            bool mouseOver = bounds.Contains(input.currentMousePosition);

            // A click is the frame the button comes up after being held the frame before, with the
            // pointer over it now; where the press began is not checked.
            if (mouseOver && !input.isLMBDown && input.previousMouseState.LeftButton == ButtonState.Pressed)
            {
                if (toggles)
                    isToggled = !isToggled;

                AudioManager.PlaySound("Click");

                if (Clicked != null)
                    Clicked(this, new EventArgs());
            }

            // Toggled wins over hover, so a toggled button keeps its selected texture under the
            // pointer.
            if (isToggled)
                currentTexture = selectedTexture;
            else if (mouseOver)
                currentTexture = hoverTexture;
            else
                currentTexture = defaultTexture;
        }

        /// <summary>
        /// An enabled button's next Update picks its texture again.
        /// </summary>
        public void ResetToDefaultTexture()
        {
            currentTexture = defaultTexture;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(currentTexture, bounds, Color.White);
        }
    }
}
