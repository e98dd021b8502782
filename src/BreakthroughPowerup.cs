/*
 * A powerup that lets a piece bounce off the play bounds, double its launch speed through
 * boostAmount, and skip collision handling.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace PencilWars
{
    class BreakthroughPowerup : Powerup
    {        
        public bool boostEnabled = true;
        public int boostAmount = 2;
        public bool noCollision = true;
        
        public BreakthroughPowerup()
        {
            Type = PowerupType.Breakthrough;
            LoadTexture("CircleBreakthrough");
        }
    }
}
