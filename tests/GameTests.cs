/*
 * Plays whole matches through the PlayTest mouse helpers and checks the states, placement,
 * movement, hits, scores and power-up counts that follow; then checks AudioManager and
 * pixel-perfect collision directly. All GameTests share one running game, so later tests begin
 * from ResetGame or PlaceAll. The speeds asserted come from the drag over the held time, doubled,
 * applied per 16-ms frame.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace PencilWars.Tests
{
    /// <summary>
    /// Sorting by metadata token runs StartsInSetupWithPlayerOneToPlace first, while the match is
    /// still as the fixture's single frame left it.
    /// </summary>
    [TestCaseOrderer("PencilWars.Tests.InFileOrder", "PencilWars.Tests")]
    public class GameTests : PlayTest
    {
        // The centres of the power-up buttons.
        static readonly Point accuracy1 = new Point(50, 80), size1 = new Point(125, 80), breakthrough1 = new Point(200, 80);
        static readonly Point accuracy2 = new Point(600, 80), breakthrough2 = new Point(750, 80);

        public GameTests(GameFixture fixture) : base(fixture) { }

        void Click(Point button)
        {
            Click(button.X, button.Y);
        }

        [Fact]
        public void StartsInSetupWithPlayerOneToPlace()
        {
            Assert.Equal(GameState.GameSetup, Match.State);
            foreach (Player player in Match.players)
            {
                Assert.Equal(10, player.Pieces.Count);
                Assert.Equal(10, player.PiecesLeft);
                Assert.Equal(0, player.Score);
                Assert.All(player.powerups.Values, uses => Assert.Equal(3, uses));
            }

            // During setup, PiecesLeft counts pieces still to place, so one click in the left half
            // drops it from 10 to 9.
            Click(100, 300);
            Assert.True(Pieces1[0].Visible);
            Assert.Equal(9, Match.players[0].PiecesLeft);
        }

        [Fact]
        public void EachPlayerPlacesTenPiecesInTheirOwnHalf()
        {
            Screen.ResetGame();
            // x 450 lies in the right half, player 2's.
            Click(450, 300);   // the rival's half
            // y 50 is above GameplayBounds, which starts at y 110.
            Click(100, 50);    // the header
            Frame(100, 50, true);
            Frame(100, 300, false);   // pressed in the header, released in the half
            // None of the three attempts placed a piece.
            Assert.Equal(10, Match.players[0].PiecesLeft);
            Assert.DoesNotContain(Pieces1, p => p.Visible);

            for (int i = 0; i < 10; ++i)
                Click(100, Row(i));
            Click(100, 300);   // player 1's half is now the rival's
            Assert.DoesNotContain(Pieces2, p => p.Visible);
            for (int i = 0; i < 10; ++i)
                Click(700, Row(i));
            Frame(0, 0, false);

            Assert.Equal(GameState.PlayerOneTurn, Match.State);
            Assert.All(Pieces1, p => Assert.True(p.Visible && p.Position.X == 100));
            Assert.All(Pieces2, p => Assert.True(p.Visible && p.Position.X == 700));
            // The 5-point bonus sits on one piece of the side not to move, here player 2.
            Assert.Single(Pieces2, p => p.Points == 5);
            Assert.DoesNotContain(Pieces1, p => p.Points == 5);
        }

        [Fact]
        public void AFlungPieceMovesAsDraggedSlowsAndLeavesTheBoard()
        {
            PlaceAll();
            Piece clicked = Pieces1[0], piece = Pieces1[1];
            Click(clicked);   // a click without a drag arms nothing

            // 2 * (25, 50) px / 100 ms, over a 16-ms frame
            Fling(piece, 25, 50);
            Assert.Equal(GameState.GamePlaying, Match.State);
            // Traced: x moves 2*25/100*16 = 8 px and y moves 2*50/100*16 = 16 px in the one frame
            // that Fling's release runs.
            Assert.Equal(new Point(100 + 8, Row(1) + 16), piece.Position);
            for (int i = 0; i < 10; ++i)
                Frame(0, 0, false);
            Point before = piece.Position;
            Frame(0, 0, false);
            // After ten more frames the step is below the first 16 px, so the piece slows.
            Assert.True(piece.Position.Y - before.Y < 16);
            Click(accuracy1);   // no power-up while the piece moves

            Settle();
            // Flung down from row 1, the piece leaves the board and costs player 1 a piece, while
            // the merely clicked piece stays where it was placed.
            Assert.False(piece.Visible);
            Assert.True(clicked.Visible);
            Assert.Equal(new Point(100, Row(0)), clicked.Position);
            Assert.Equal(9, Match.players[0].PiecesLeft);
            Assert.Equal(GameState.PlayerTwoTurn, Match.State);
        }

        [Fact]
        public void AHitRemovesTheRivalPieceAndScoresItsPoints()
        {
            PlaceAll();
            // Both sides were placed one per row, so player 1's piece at this index shares the
            // bonus piece's row and a straight shot right hits it.
            int bonus = Pieces2.FindIndex(p => p.Points == 5);
            int other = (bonus + 1) % 10;

            Fling(Pieces1[bonus], 100, 0);
            Settle();
            Assert.Equal(5, Match.players[0].Score);
            Assert.False(Pieces2[bonus].Visible);
            Assert.True(Pieces2[other].Visible);
            Assert.Equal(9, Match.players[1].PiecesLeft);

            // Player 2 fires back along the row of a standing player 1 piece worth 1, skipping the
            // bonus row.
            int target = Enumerable.Range(0, 10).First(i => i != bonus && Pieces1[i].Visible && Pieces1[i].Points == 1);
            Fling(Pieces2[target], -100, 0);
            Settle();
            Assert.Equal(1, Match.players[1].Score);
            Assert.False(Pieces1[target].Visible);
            Assert.Equal(8, Match.players[0].PiecesLeft);
        }

        [Fact]
        public void AccuracyKeepsSpeedAndItsLastUseDisablesTheButton()
        {
            PlaceAll();
            Click(accuracy1);
            // Choosing Accuracy enters ApplyingPowerup. Clicking one of the player's own pieces
            // spends a use and returns to the same turn.
            Assert.Equal(GameState.ApplyingPowerup, Match.State);
            Click(Pieces1[0]);
            Assert.Equal(GameState.PlayerOneTurn, Match.State);
            Assert.Equal(2, Match.players[0].powerups[PowerupType.Accuracy]);

            Fling(Pieces1[0], 0, 25);
            Point start = Pieces1[0].Position;
            for (int i = 0; i < 10; ++i)
                Frame(0, 0, false);
            // With Accuracy the 8 px a frame from a 25-px drag over 100 ms holds for all ten
            // frames: 80 px, with no slowing.
            Assert.Equal(start + new Point(0, 80), Pieces1[0].Position);
            Settle();

            Click(accuracy1);   // the rival's button on player 2's turn
            // Still player 2's turn, so player 1's button did nothing.
            Assert.Equal(GameState.PlayerTwoTurn, Match.State);
            Fling(Pieces2[0], 0, 25);
            Settle();

            // Two more uses, on pieces 1 and 2, spend the last of the three.
            for (int i = 1; i <= 2; ++i)
            {
                Click(accuracy1);
                Click(Pieces1[i]);
            }
            Assert.Equal(0, Match.players[0].powerups[PowerupType.Accuracy]);
            Click(accuracy1);
            // With no uses left, the button no longer enters ApplyingPowerup.
            Assert.Equal(GameState.PlayerOneTurn, Match.State);
        }

        [Fact]
        public void BreakthroughDoublesSpeedBouncesAndPassesThroughPieces()
        {
            PlaceAll();
            // A throwaway shot by player 1 hands the turn to player 2.
            Fling(Pieces1[9], 0, -25);
            Settle();

            Click(breakthrough2);
            Click(Pieces2[3]);
            Assert.Equal(2, Match.players[1].powerups[PowerupType.Breakthrough]);
            // Read before the hit, so the score can be checked against it.
            int points = Pieces1[3].Points;

            Piece piece = Pieces2[3];
            Fling(piece, -50, 0);
            // The plain release step would be 2*50/100*16 = 16 px. Breakthrough doubles it to 32
            // px.
            Assert.Equal(700 - 32, piece.Position.X);
            int leftmost = piece.Position.X;
            while (Match.State == GameState.GamePlaying)
            {
                Frame(0, 0, false);
                leftmost = System.Math.Min(leftmost, piece.Position.X);
            }
            // The piece got left of x 100, through and past player 1's piece, then came back more
            // than 50 px, so it bounced.
            Assert.True(leftmost < 100 && piece.Position.X > leftmost + 50);
            Assert.False(Pieces1[3].Visible);
            Assert.Equal(points, Match.players[1].Score);

            // Accuracy and Breakthrough on one piece: it still stops and the shot ends.
            Click(accuracy1);
            Click(Pieces1[0]);
            Click(breakthrough1);
            Click(Pieces1[0]);
            Fling(Pieces1[0], 50, 0);
            Settle();
            Assert.Equal(GameState.PlayerTwoTurn, Match.State);
        }

        [Fact]
        public void SizeHitsAPieceThePlainPieceMisses()
        {
            // Player 2's pieces sit a row lower, so a piece flung along row 0 passes 45 px from one.
            PlaceAll(45);
            Fling(Pieces1[0], 100, 0);
            Settle();
            // Unboosted, the row-0 shot misses, and player 2 keeps all ten pieces.
            Assert.Equal(10, Match.players[1].PiecesLeft);

            PlaceAll(45);
            Click(size1);
            Click(Pieces1[0]);
            // The size button applies Growth and spends one use.
            Assert.Equal(2, Match.players[0].powerups[PowerupType.Growth]);
            Fling(Pieces1[0], 100, 0);
            Settle();
            // After the 45-px shift, Pieces2[0] stands on row 1, which only the grown piece
            // reaches.
            Assert.Equal(9, Match.players[1].PiecesLeft);
            Assert.False(Pieces2[0].Visible);
        }

        [Fact]
        public void TheMatchEndsWhenASideHasNoPiecesAndANewOneStarts()
        {
            PlaceAll();
            // Accuracy goes on a piece that is never flung, so the reset check below can see a
            // spent use given back.
            Click(accuracy1);
            Click(Pieces1[9]);
            Fling(Pieces1[0], 100, 0);   // a hit, so player 1 scores
            Settle();
            // Each side flings its first standing piece straight down, with at most twenty shots
            // before game over is asserted.
            for (int i = 0; i < 20 && Match.State != GameState.GameOver; ++i)
            {
                Fling(Match.State == GameState.PlayerOneTurn ? Pieces1.First(p => p.Visible) : Pieces2.First(p => p.Visible), 0, 50);
                Settle();
            }
            Assert.Equal(GameState.GameOver, Match.State);
            Assert.Equal(0, Match.players[1].PiecesLeft);
            Click(accuracy2);   // no power-up after the match ends

            // Counting the two frames of the click above, GameOver lasts more than 60 frames and
            // at most 65: roughly one second at 16 ms a frame.
            for (int i = 0; i < 58; ++i)
                Frame(0, 0, false);
            Assert.Equal(GameState.GameOver, Match.State);
            for (int i = 0; i < 5; ++i)
                Frame(0, 0, false);

            Assert.Equal(GameState.GameSetup, Match.State);
            Assert.All(Match.players, p => Assert.True(p.Score == 0 && p.PiecesLeft == 10));
            // ResetPlayer restored the Accuracy use spent earlier.
            Assert.Equal(3, Match.players[0].powerups[PowerupType.Accuracy]);
        }

        [Fact]
        public void AudioManagerPlaysStopsPausesAndResumes()
        {
            AudioManager.PlaySound("Laser1");
            // Instance is indexed by sound name.
            Assert.Equal(SoundState.Playing, AudioManager.Instance["Laser1"].State);

            // The extra arguments set looping and volume.
            AudioManager.PlaySound("Laser2", true, 0.5f);
            AudioManager.PlaySound("Laser3", true);
            SoundEffectInstance looped = AudioManager.Instance["Laser2"], other = AudioManager.Instance["Laser3"];
            Assert.True(looped.IsLooped && looped.Volume == 0.5f && looped.State == SoundState.Playing);

            AudioManager.StopSound("Laser2");
            Assert.Equal(SoundState.Stopped, looped.State);
            // false pauses and true resumes; a sound that was stopped stays stopped after a
            // resume.
            AudioManager.PauseResumeSounds(false);
            Assert.Equal(SoundState.Paused, other.State);
            AudioManager.PauseResumeSounds(true);
            Assert.Equal(SoundState.Playing, other.State);
            Assert.Equal(SoundState.Stopped, looped.State);

            AudioManager.StopSounds();
            Assert.Equal(SoundState.Stopped, other.State);

            // An unknown name is ignored by play and stop, and the indexer returns null for it.
            AudioManager.PlaySound("NoSuchSound");
            AudioManager.StopSound("NoSuchSound");
            Assert.Null(AudioManager.Instance["NoSuchSound"]);
        }

        [Fact]
        public void NoBoostLeftAfterANewMatch()
        {
            PlaceAll();
            Click(breakthrough1);
            Click(Pieces1[0]);

            PlaceAll();
            Fling(Pieces1[0], 50, 0);
            // Breakthrough from the previous match is gone: the plain 2*50/100*16 = 16 px holds.
            Assert.Equal(100 + 16, Pieces1[0].Position.X);
        }

        [Fact]
        public void TheCollisionBoxIsCentredOnALargePiece()
        {
            PlaceAll();
            Click(size1);
            Click(Pieces1[0]);
            Frame(0, 0, false);
            // Growth makes the piece 60 px wide, and after one frame its rectangle is centred on
            // Position.
            Assert.Equal(60, Pieces1[0].textureRectangle.Width);
            Assert.Equal(Pieces1[0].Position, Pieces1[0].textureRectangle.Center);
        }

        [Fact]
        public void TheOldBonusPieceIsWorthOneAgain()
        {
            PlaceAll();
            Piece bonus = Pieces2.Single(p => p.Points == 5);
            Fling(Pieces1[0], 0, 50);
            Settle();
            // After player 1's turn the bonus leaves player 2's piece, which drops back to 1, and
            // lands on one of player 1's pieces.
            Assert.Equal(1, bonus.Points);
            Assert.Single(Pieces1, p => p.Points == 5);
        }
    }

    public class PixelPerfectTests
    {
        /// <summary>
        /// Only index 0, the top-left pixel of a 2x2 block, is opaque.
        /// </summary>
        static readonly Color[] corner = { Color.Black, Color.Transparent, Color.Transparent, Color.Transparent };

        [Fact]
        public void OnlyOverlappingOpaquePixelsCollide()
        {
            Color[] solid = { Color.Black, Color.Black, Color.Black, Color.Black };
            // 2x2 blocks at (0,0) and (1,1) share the pixel (1,1), and with solid colours it is
            // opaque in both.
            Assert.True(CollisionDetection.PixelPerfect(new Rectangle(0, 0, 2, 2), solid, new Rectangle(1, 1, 2, 2), solid));
            // With corner, the shared pixel is the first block's bottom-right, which is
            // transparent, and the second's top-left, which is opaque, so one opaque side is not
            // enough.
            Assert.False(CollisionDetection.PixelPerfect(new Rectangle(0, 0, 2, 2), corner, new Rectangle(1, 1, 2, 2), corner));
            // Blocks that do not intersect do not collide.
            Assert.False(CollisionDetection.PixelPerfect(new Rectangle(0, 0, 2, 2), solid, new Rectangle(5, 5, 2, 2), solid));
        }
    }
}
