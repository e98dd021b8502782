/*
 * A Growth powerup; applying it only swaps the piece's texture.
 */
using System;

namespace PencilWars
{
    class SizePowerup : Powerup
    {
        public SizePowerup()
        {
            Type = PowerupType.Growth;
            LoadTexture("CircleLarge");
        }
    }
}
