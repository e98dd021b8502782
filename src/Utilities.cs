/*
 * Enumerations shared across the game for game phase, piece ownership and powerup kind;
 * PowerupType selects the case in Piece.ApplyPowerup.
 */
namespace PencilWars
{
    public enum GameState
    {
        GameSetup,
        GamePlaying,
        PlayerOneTurn,
        ApplyingPowerup,
        PlayerTwoTurn,
        GameOver,
        None
    }

    public enum Owner
    {
        None,
        Player1,
        Player2,
        AI
    }
    enum PowerupType
    {
        None,
        Growth,
        Accuracy,
        Breakthrough,
        Bonus
    }
}
