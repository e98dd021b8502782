using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PencilWars
{
    /// <summary>
    /// Base of the power-ups: its type and the texture a piece shows while it holds it. Textures
    /// load from Content, which the game sets once at start.
    /// </summary>
    class Powerup
    {
        public static ContentManager Content { get; set; }

        public PowerupType Type { get; set; }

        private Texture2D texture;

        public void LoadTexture(string textureName)
        {
            texture = Content.Load<Texture2D>(textureName);
        }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }
}
