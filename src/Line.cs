/*
 * Holds one shared list of drawn line points and the dot texture used to render them, in static
 * fields behind a singleton GameComponent. Initialize must run first: it creates the instance,
 * registers it with the game, loads the Dot texture and creates the list, so calls made before it
 * find a null Instance or list. Callers append points with AddPointToLine, read them through
 * GetLinePoints and empty them with ClearLine.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PencilWars
{
    class Line : Microsoft.Xna.Framework.GameComponent
    {
        #region Singleton
        static Line line = null;
        public static Line Instance
        {
            get
            {
                return line;
            }
        }
        #endregion
        //Stores the points of the line drawn and the texture dot that represents each pixel
        static List<Vector2> linePoints;
        static Texture2D textureDot;
        
        #region Properties
        static bool visible;
        public static bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        static bool drawing;
        public static bool isDrawing
        {
            get { return drawing; }
            set { drawing = value; }
        }
        #endregion

        #region Constructor
        private Line(Game game)
            : base(game)
        {

        }
        #endregion

        #region Methods
        public static void Initialize(Game game)
        {
            line = new Line(game);

            game.Components.Add(line);

            textureDot = game.Content.Load<Texture2D>("Dot");

            linePoints = new List<Vector2>();

            Visible = false;
            isDrawing = false;
        }

        public void AddPointToLine(Vector2 pt)
        {
            linePoints.Add(pt);//Adds the dots representing a single pixel of the line drawn
        }

        public void ClearLine()
        {
            linePoints.Clear();
        }

        /// <summary>
        /// Returns the stored list itself, so any change the caller makes to it changes the line.
        /// </summary>
        public List<Vector2> GetLinePoints()
        {
            return linePoints;
        }

        public Texture2D GetTexture()
        {
            return textureDot;
        }
        #endregion
    }
}
