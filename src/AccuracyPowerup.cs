/*
 * A powerup whose constantVelocity flag, copied by Piece.ApplyPowerup, stops drag slowing the
 * piece.
 */
using System;

namespace PencilWars
{
    class AccuracyPowerup : Powerup
    {
        public bool constantVelocity = true;        
        public AccuracyPowerup()
        {
            Type = PowerupType.Accuracy;
            LoadTexture("CircleAccurate");
        }
    }
}
