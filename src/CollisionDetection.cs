using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PencilWars
{
    /// <summary>
    /// Singleton component holding the gameplay bounds and a per-pixel overlap test.
    /// </summary>
    class CollisionDetection : Microsoft.Xna.Framework.GameComponent
    {
        #region Singleton
        static CollisionDetection collisionDetection = null;
        public static CollisionDetection Instance
        {
            get
            {
                return collisionDetection;
            }
        }
        #endregion

        #region Properties
        static Rectangle gameplayBounds;
        public static Rectangle GameplayBounds
        {
            get { return gameplayBounds; }
            set { gameplayBounds = value; }
        }
        #endregion

        #region Constructor
        private CollisionDetection(Game game)
            : base(game)
        {
        }
        #endregion

        #region Methods
        public static void Initialize(Game game)
        {
            collisionDetection = new CollisionDetection(game);
            game.Components.Add(collisionDetection);
        }

        /// <summary>
        /// Each pixel array must be row-major with width equal to its rectangle's width; otherwise
        /// indexing is wrong or out of range.
        /// </summary>
        public static bool PixelPerfect(Rectangle mainObjectBounds, Color[] mainObjectPixelData, Rectangle collidingObjectBounds, Color[] collidingObjectPixelData)
        {
            //Stores where the two rectangles overlap via x and y coordinates
            int top = Math.Max(mainObjectBounds.Top, collidingObjectBounds.Top);

            int bottom = Math.Min(mainObjectBounds.Bottom, collidingObjectBounds.Bottom);

            int left = Math.Max(mainObjectBounds.Left, collidingObjectBounds.Left);

            int right = Math.Min(mainObjectBounds.Right, collidingObjectBounds.Right);

            //Iterates through each pixel in the overlap comparing to see if they both have an opacity 
            //Short-circuits on the first pixel that is opaque in both images, returns true 
            //because two opaque pixels in the same place, collision occured
            for (int y = top; y < bottom; y++)
            {
                // If the rectangles do not overlap, bottom <= top or right <= left and the loops
                // never run, returning false.
                for (int x = left; x < right; x++)
                {
                    // Pixel index is column plus row times width; e.g. x 12, y 7 in bounds at
                    // (10,5) width 20 gives 2 + 2 * 20 = 42.
                    Color mainObjectPixel = mainObjectPixelData[(x - mainObjectBounds.Left) + (y - mainObjectBounds.Top) * mainObjectBounds.Width];
                    Color collidingObjectPixel = collidingObjectPixelData[(x - collidingObjectBounds.Left) + (y - collidingObjectBounds.Top) * collidingObjectBounds.Width];

                    // Any nonzero alpha counts as solid, so faint edge pixels still collide.
                    if (mainObjectPixel.A != 0 && collidingObjectPixel.A != 0)
                        return true;
                }
            }
            //No pixel-pixel overlaps found, no collision
            return false;
        }
        #endregion
    }
}
