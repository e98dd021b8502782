/*
 * A Bonus powerup carrying a point value, 5 by default, which Piece.ApplyPowerup copies into the
 * piece's Points.
 */
using System;

namespace PencilWars
{
    class BonusPowerup : Powerup
    {
        private int points;

        public int Points
        {
            get { return points; }
            set { points = value; }
        }

        public BonusPowerup()
        {
            Type = PowerupType.Bonus;
            LoadTexture("CircleBonus");
            Points = 5;
        }
    }
}
