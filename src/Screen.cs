/*
 * Base class for screens. It keeps the event handler a screen raises to signal its owner and
 * provides empty virtual Update, HandleInput and Draw methods for subclasses to override.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PencilWars
{
    class Screen
    {
        protected EventHandler _screenEvent;

        public Screen(EventHandler screenEvent)
        {
            _screenEvent = screenEvent;
        }

        public virtual void Update(GameTime time) { }

        public virtual void HandleInput(InputHandler input) { }

        public virtual void Draw(SpriteBatch batch) { }
    }
}
