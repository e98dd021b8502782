/*
 * Draws one texture, unscaled and untinted, with its top-left at Position while Visible. Draw uses
 * whatever texture LoadContent last loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PencilWars
{
    /// <summary>
    /// A texture drawn with its top-left corner at Position while Visible.
    /// </summary>
    class Sprite
    {
        public Vector2 Position { get; set; }
        public bool Visible { get; set; }

        private Texture2D texture;

        public Sprite()
        {
            // New sprites start visible.
            Visible = true;
        }

        public void LoadContent(ContentManager content, string textureName)
        {
            texture = content.Load<Texture2D>(textureName);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Visible)
                spriteBatch.Draw(texture, Position, Color.White);
        }
    }
}
