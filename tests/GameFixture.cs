using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// MonoGame runs one Game at a time, and its textures must be used on the thread that made it:
// every test shares one Game1 and runs on xunit's single worker thread.
[assembly: CollectionBehavior(MaxParallelThreads = 1)]

namespace PencilWars.Tests
{
    /// <summary>
    /// Starts the real Game1 for one frame, so the singletons, content, sounds and the gameplay
    /// screen are made as the game makes them.
    /// </summary>
    public class GameFixture : IDisposable
    {
        internal Game1 Game = new Game1();

        public GameFixture()
        {
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    /// <summary>
    /// Runs the tests in the order they stand in the file, so the start is seen before any test plays.
    /// </summary>
    public class InFileOrder : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.ToRuntimeMethod().MetadataToken);
        }
    }

    /// <summary>
    /// Plays the gameplay screen as a user would, by setting the mouse that InputHandler hands on
    /// frame by frame and updating the screen with 16-ms frames.
    /// </summary>
    public class PlayTest : IClassFixture<GameFixture>
    {
        internal readonly GameplayScreen Screen;
        internal PencilWarsGame Match { get { return Screen.pencilWars; } }
        internal List<Piece> Pieces1 { get { return Match.players[0].Pieces; } }
        internal List<Piece> Pieces2 { get { return Match.players[1].Pieces; } }
        static TimeSpan total;

        public PlayTest(GameFixture fixture)
        {
            Screen = fixture.Game.gameplayScreen;
        }

        internal void Frame(int x, int y, bool down, int dragX = 0, int dragY = 0, int downTime = 0)
        {
            InputHandler input = InputHandler.Instance;
            ButtonState wasDown = input.isLMBDown ? ButtonState.Pressed : ButtonState.Released;
            input.previousMouseState = new MouseState(input.currentMousePosition.X, input.currentMousePosition.Y, 0,
                wasDown, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.currentMousePosition = new Point(x, y);
            input.isLMBDown = down;
            input.lmbDragAmount = new Point(dragX, dragY);
            input.lmbDownTime = downTime;

            total += TimeSpan.FromMilliseconds(16);
            Screen.Update(new GameTime(total, TimeSpan.FromMilliseconds(16)));
        }

        internal void Click(int x, int y)
        {
            Frame(x, y, true);
            Frame(x, y, false);
        }

        internal void Click(Piece piece)
        {
            Click(piece.Position.X, piece.Position.Y);
        }

        /// <summary>
        /// Presses on the piece and releases the button dragX, dragY away after the given time.
        /// </summary>
        internal void Fling(Piece piece, int dragX, int dragY, int downTime = 100)
        {
            Point from = piece.Position;
            Frame(from.X, from.Y, true);
            Frame(from.X + dragX, from.Y + dragY, false, dragX, dragY, downTime);
        }

        /// <summary>
        /// Updates until the flung piece has stopped and the shot is scored.
        /// </summary>
        internal void Settle()
        {
            for (int i = 0; i < 1000 && Match.State == GameState.GamePlaying; ++i)
                Frame(0, 0, false);
        }

        internal static int Row(int i)
        {
            return 130 + 45 * i;
        }

        /// <summary>
        /// Starts a new match and places player 1's pieces at x 100 and player 2's at x 700, one a
        /// row, player 2's shifted down by shift2; player 1 is then to move.
        /// </summary>
        internal void PlaceAll(int shift2 = 0)
        {
            Screen.ResetGame();
            for (int i = 0; i < 10; ++i)
                Click(100, Row(i));
            for (int i = 0; i < 10; ++i)
                Click(700, Row(i) + shift2);
            Frame(0, 0, false);
        }
    }
}
