using System.Collections.Generic;

namespace PencilWars
{
    /// <summary>
    /// One side of a match: its pieces, score and remaining power-up uses.
    /// </summary>
    class Player
    {
        const int powerupUses = 3;

        public string Name { get; set; }
        public Owner Owner { get; set; }
        public List<Piece> Pieces { get; set; }
        public int PiecesLeft { get; set; }
        public int Score { get; set; }
        public Dictionary<PowerupType, int> powerups;

        public Player(string name, PencilWarsGame game, Owner owner)
        {
            Name = name;
            Owner = owner;
            Pieces = new List<Piece>();
            powerups = new Dictionary<PowerupType, int>();
            ResetPlayer();
        }

        /// <summary>
        /// Clears the score and gives back every power-up use. PiecesLeft is set by the caller.
        /// </summary>
        public void ResetPlayer()
        {
            Score = 0;
            powerups[PowerupType.Accuracy] = powerupUses;
            powerups[PowerupType.Growth] = powerupUses;
            powerups[PowerupType.Breakthrough] = powerupUses;
        }
    }
}
