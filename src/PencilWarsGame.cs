/*
 * Runs a two-player turn-based flicking game. Each player first places ten pieces on their own
 * half of the board, then the players take turns dragging from one of their own pieces to launch
 * it at the opponent's pieces. Update drives a state machine over GameState, while the piece and
 * button event handlers here also switch the state: a release launches a shot, a powerup button
 * enters ApplyingPowerup, and a click on a piece applies the powerup. The players, their pieces,
 * the six powerup buttons and the shared Line singleton are the state these methods share.
 * Initialize must run after construction and before Update or Draw, and ResetGame returns
 * everything to placement.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Diagnostics;

namespace PencilWars
{
    class PencilWarsGame
    {
        //CONSTANTS
        const int   numPieces = 10,
                    boundsHeader = 110,
                    boundsBottom = 600,
                    boundsRight = 800,
                    boundsCenter = 400;

        /// <summary>
        /// Shared input singleton, read for mouse position, button state, drag amount and hold
        /// time.
        /// </summary>
        public InputHandler input;
        private ContentManager content;
        private Game game;
        public GameState State { get; set; }
        /// <summary>
        /// Captured in Initialize; player 2's buttons and texts are laid out from its width.
        /// </summary>
        Viewport viewport;

        //UI
        private Button btn_powerupPlayer1Accuracy, btn_powerupPlayer2Accuracy;
        private Button btn_powerupPlayer1Size, btn_powerupPlayer2Size;
        private Button btn_powerupPlayer1Breakthrough, btn_powerupPlayer2Breakthrough;
        /// <summary>
        /// Maps each name in powerupButtons to its button. It is filled in Initialize and iterated
        /// to enable, disable and untoggle the buttons as a group.
        /// </summary>
        private Dictionary<string, Button> buttons = new Dictionary<string,Button>();
        /// <summary>
        /// Keys for buttons and PowerUpButtonLookup: indices 0 to 2 are player 1's accuracy, size
        /// and breakthrough buttons, and 3 to 5 are player 2's.
        /// </summary>
        private readonly string[] powerupButtons = { "btn_powerupPlayer1Accuracy",
                                            "btn_powerupPlayer1Size",
                                            "btn_powerupPlayer1Breakthrough",
                                           "btn_powerupPlayer2Accuracy",
                                            "btn_powerupPlayer2Size",
                                            "btn_powerupPlayer2Breakthrough"};

        /// <summary>
        /// Gives the powerup type each button spends, so EnablePowerUps can read the owner's
        /// remaining count for that button.
        /// </summary>
        private Dictionary<string, PowerupType> PowerUpButtonLookup;

        private Sprite player1Marker, player2Marker;

        private SpriteFont gameFont, gameFontLarge;

        //GAME VARIABLES
        public List<Player> players;

        /// <summary>
        /// The player whose placement or turn it is; the turn handlers ignore pieces and buttons
        /// this player does not own.
        /// </summary>
        private Player currentPlayer;

        /// <summary>
        /// The piece launched by the last release, checked on each GamePlaying frame until it
        /// stops.
        /// </summary>
        private Piece activePiece;

        public SpriteBatch SpriteBatch { get; set; }

        /// <summary>
        /// The opponent piece carrying the bonus powerup this turn; null until the first choice.
        /// </summary>
        Piece bonusPiece;

        /// <summary>
        /// Loads the fonts and creates empty marker sprites. Textures, buttons, players and pieces
        /// are created later in Initialize, which needs the graphics device viewport.
        /// </summary>
        public PencilWarsGame(Game game, ContentManager content)
        {
            this.game = game;
            this.content = content;
            input = InputHandler.Instance;
            
            gameFont = content.Load<SpriteFont>("LindseyFont");
            gameFontLarge = content.Load<SpriteFont>("LindseyFontLarge");

            player1Marker = new Sprite();
            player2Marker = new Sprite();
        }

      
        /// <summary>
        /// Sets up the board for placement with player 1 first. The markers start hidden, the six
        /// buttons are created and wired, and each player gets ten pieces. Piece event handlers are
        /// registered not here but when placement ends.
        /// </summary>
        public void Initialize()
        {
            viewport = game.GraphicsDevice.Viewport;

            player1Marker.LoadContent(content, "Player1Marker");
            player1Marker.Visible = false;
            player1Marker.Position = new Vector2(100, 0);

            player2Marker.LoadContent(content, "Player2Marker");
            player2Marker.Visible = false;
            player2Marker.Position = new Vector2(525, 0);

            btn_powerupPlayer1Accuracy = new Button("Crosshair", "CrosshairHover", "CrosshairSelected", new Vector2(50, 80), game, true, Owner.Player1);
            btn_powerupPlayer1Size = new Button("Mushroom", "MushroomHover", "MushroomSelected", new Vector2(125, 80), game, true, Owner.Player1);
            btn_powerupPlayer1Breakthrough = new Button("Accelerate", "AccelerateHover", "AccelerateSelected", new Vector2(200, 80), game, true, Owner.Player1);

            // With an 800-wide viewport these sit at x 600, 675 and 750, mirroring player 1's 50,
            // 125 and 200.
            btn_powerupPlayer2Accuracy = new Button("Crosshair", "CrosshairHover", "CrosshairSelected", new Vector2(viewport.Width/2 + 200, 80), game, true, Owner.Player2);
            btn_powerupPlayer2Size = new Button("Mushroom", "MushroomHover", "MushroomSelected", new Vector2(viewport.Width/2 + 275, 80), game, true, Owner.Player2);
            btn_powerupPlayer2Breakthrough = new Button("Accelerate", "AccelerateHover", "AccelerateSelected", new Vector2(viewport.Width/2 + 350, 80), game, true, Owner.Player2);

            PowerUpButtonLookup = new Dictionary<string, PowerupType>();
            PowerUpButtonLookup.Add("btn_powerupPlayer1Accuracy", PowerupType.Accuracy);
            PowerUpButtonLookup.Add("btn_powerupPlayer2Accuracy", PowerupType.Accuracy);
            PowerUpButtonLookup.Add("btn_powerupPlayer1Size", PowerupType.Growth);
            PowerUpButtonLookup.Add("btn_powerupPlayer2Size", PowerupType.Growth);
            PowerUpButtonLookup.Add("btn_powerupPlayer1Breakthrough", PowerupType.Breakthrough);
            PowerUpButtonLookup.Add("btn_powerupPlayer2Breakthrough", PowerupType.Breakthrough);

            buttons.Add(powerupButtons[0], btn_powerupPlayer1Accuracy);
            buttons.Add(powerupButtons[3], btn_powerupPlayer2Accuracy);

            buttons.Add(powerupButtons[1], btn_powerupPlayer1Size);
            buttons.Add(powerupButtons[4], btn_powerupPlayer2Size);

            buttons.Add(powerupButtons[2], btn_powerupPlayer1Breakthrough);
            buttons.Add(powerupButtons[5], btn_powerupPlayer2Breakthrough);

            // Must follow the buttons.Add calls, since it looks the buttons up by key.
            RegisterButtonEventHandlers();

            State = GameState.GameSetup;

            players = new List<Player>();
            players.Add(new Player("Player 1", this, Owner.Player1));
            players.Add(new Player("Player 2", this, Owner.Player2));

            currentPlayer = players[0];

            // During placement PiecesLeft counts down as pieces are put down; afterwards it is
            // reset and counts the pieces still in play.
            players[0].PiecesLeft = numPieces;
            players[1].PiecesLeft = numPieces;

            for (int i = 0; i < numPieces; ++i)
            {
                players[0].Pieces.Add(new Piece(Owner.Player1, content));
                players[1].Pieces.Add(new Piece(Owner.Player2, content));
            }
        }

        /// <summary>
        /// Advances one frame. Buttons and pieces are updated every frame, then the current state
        /// decides what happens; the event handlers below can also change State.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            UpdateUI();
            UpdatePieces(gameTime);

            switch (State)
            {
                case GameState.None:
                    throw new Exception("You've managed to get to GameState.None. What did you do?!");
                case GameState.GameSetup:
                    // No powerups during placement.
                    DisablePowerUps();

                    //Place pieces
                    if (currentPlayer.PiecesLeft > 0)
                    {
                        PlacePieces(currentPlayer);

                        // Player 1's last piece hands placement to player 2. When player 2
                        // finishes, the next frame takes the else branch because
                        // currentPlayer.PiecesLeft is then 0.
                        if (currentPlayer.PiecesLeft <= 0)
                        {
                            if (currentPlayer.Name == players[0].Name)
                            {
                                currentPlayer = players[1];
                            }
                        }
                    }
                    else
                    {
                        // Placement drove both counts to 0; from here on PiecesLeft counts each
                        // player's pieces still on the board.
                        players[0].PiecesLeft = players[1].PiecesLeft = numPieces; //Reset number of pieces back.
                        State = GameState.PlayerOneTurn;

                        currentPlayer = players[0];
                        EnablePowerUps(currentPlayer);

                        // The game reacts to piece mouse and collision events only from here on,
                        // so clicks during placement never launch a shot.
                        RegisterPieceEventHandlers();
                        // Picks the bonus among player 2's pieces, since player 1 shoots first.
                        ChooseBonusPiece();
                    }

                    break;
                case GameState.PlayerOneTurn:
                    // The buttons are cleared and rebuilt every frame, so a button whose count
                    // reached zero, or that belongs to the other player, stays disabled.
                    DisablePowerUps();
                    EnablePowerUps(currentPlayer);

                    player2Marker.Visible = false;
                    player1Marker.Visible = true;

                    // While a drag that began on one of the current player's pieces is held, the
                    // mouse position is added to the aim line each frame.
                    if (Line.Visible && Line.isDrawing) Line.Instance.AddPointToLine(new Vector2(input.currentMousePosition.X, input.currentMousePosition.Y));
                    break;
                case GameState.PlayerTwoTurn:
                    DisablePowerUps();
                    EnablePowerUps(currentPlayer);

                    player1Marker.Visible = false;
                    player2Marker.Visible = true;

                    if (Line.Visible && Line.isDrawing) Line.Instance.AddPointToLine(new Vector2(input.currentMousePosition.X, input.currentMousePosition.Y));
                    break;
                case GameState.GamePlaying:
                    // No powerup button works during the shot or after it ends the game.
                    DisablePowerUps();

                    // MovePiece returns true once the shot piece has stopped; until then it only
                    // marks collisions.
                    if (MovePiece(ref activePiece, gameTime))
                    {
                        // Scores and removes the hit pieces and the shot piece. This must come
                        // before the win check, which reads the counts it changes.
                        ResolveCollisions();
                        Line.Visible = false;
                        Line.Instance.ClearLine();

                        if (DidPlayerWin())
                        {
                            State = GameState.GameOver;
                            break;
                        }

                        // The turn passes to the other player, and the bonus is then chosen among
                        // the new shooter's targets.
                        if (currentPlayer.Owner == Owner.Player1)
                        {
                            State = GameState.PlayerTwoTurn;
                            currentPlayer = players[1];
                        }
                        else if (currentPlayer.Owner == Owner.Player2)
                        {
                            State = GameState.PlayerOneTurn;
                            currentPlayer = players[0];
                        }

                        ChooseBonusPiece();
                    }
                    break;
                // Waits for PlayerPiece_Clicked to apply the chosen powerup and return to a turn
                // state.
                case GameState.ApplyingPowerup:
                    break;
                case GameState.GameOver:
                    break;
            }
        }

        /// <summary>
        /// Updates every button each frame, whether enabled or not.
        /// </summary>
        private void UpdateUI()
        {
            btn_powerupPlayer1Accuracy.Update();
            btn_powerupPlayer2Accuracy.Update();
            btn_powerupPlayer1Breakthrough.Update();
            btn_powerupPlayer2Breakthrough.Update();
            btn_powerupPlayer1Size.Update();
            btn_powerupPlayer2Size.Update();
        }

        /// <summary>
        /// Updates all twenty pieces, placed or not and visible or hidden.
        /// </summary>
        private void UpdatePieces(GameTime gameTime)
        {
            for (int i = 0; i < numPieces; ++i)
            {
                players[0].Pieces[i].Update(gameTime);
                players[1].Pieces[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Reports whether the shot is over. While the piece still moves, it flags the piece and
        /// every visible opponent piece whose pixels overlap it as collided. Hidden pieces are
        /// skipped, so removed pieces are never hit again. The flags stay set until
        /// ResolveCollisions reads them.
        /// </summary>
        private bool MovePiece(ref Piece piece, GameTime gameTime)
        {
            if (!piece.Moving) return true;

            List<Piece> opponentPieces;

            if (currentPlayer.Owner == Owner.Player1)
                opponentPieces = players[1].Pieces;
            else
                opponentPieces = players[0].Pieces;

            foreach (Piece p in opponentPieces)
            {
                if (!p.Visible) continue;

                if (CollisionDetection.PixelPerfect(piece.textureRectangle, piece.textureData, p.textureRectangle, p.textureData))
                {
                    p.Collided = true;
                    piece.Collided = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds each collided opponent piece's Points to the shooter's score and removes that
        /// piece, then removes the shot piece too, so every shot costs the shooter one piece.
        /// Example: a shot hitting three pieces adds their three Points values, lowers the
        /// opponent's PiecesLeft by 3 and lowers the shooter's by 1.
        /// </summary>
        private void ResolveCollisions()
        {
            List<Piece> opponentPieces;

            if (currentPlayer.Owner == Owner.Player1)
                opponentPieces = players[1].Pieces;
            else
                opponentPieces = players[0].Pieces;

            foreach (Piece p in opponentPieces)
            {
                if (p.Collided)
                {
                    currentPlayer.Score += p.Points;
                    RemovePieceFromGame(p);
                }
            }

            RemovePieceFromGame(activePiece);
        }

        /// <summary>
        /// Takes a piece out of play. Its texture and flags are reset, its event handlers are
        /// detached so it no longer answers mouse or collision events, it is hidden, and its
        /// owner's PiecesLeft drops by one. The piece's owner, not the current player, decides
        /// which count drops.
        /// </summary>
        private void RemovePieceFromGame(Piece piece)
        {
            piece.RevertToDefaultTexture();

            piece.Collided = false;
            piece.Moving = false;

            piece.Collision -= PlayerPiece_Collision;
            piece.Clicked -= PlayerPiece_Clicked;
            piece.Released -= PlayerPiece_Released;
            piece.MouseDown -= PlayerPiece_MouseDown;

            piece.Visible = false;

            if (piece.Owner == Owner.Player1)
                players[0].PiecesLeft -= 1;

            if (piece.Owner == Owner.Player2)
                players[1].PiecesLeft -= 1;
        }

        /// <summary>
        /// Handles one placement frame for the given player. The next unplaced piece is at index
        /// numPieces - PiecesLeft; for example, with 7 left it is piece 3. A press shows the piece
        /// at the mouse, holding drags it, and the release confirms it.
        /// </summary>
        private void PlacePieces(Player currentPlayer)
        {
            // Outside the player's area nothing happens this frame. Both players are limited to y
            // between 110 and 600; player 1 to x from 0 to 400 and player 2 to x from 400 to 800.
            if (input.currentMousePosition.Y < boundsHeader || input.currentMousePosition.Y > boundsBottom || //No placing above or below the screen. 
                currentPlayer.Name == players[0].Name && (input.currentMousePosition.X < 0 || input.currentMousePosition.X > boundsCenter) || //No placing right of center for player 1. 
                currentPlayer.Name == players[1].Name && (input.currentMousePosition.X > boundsRight || input.currentMousePosition.X < boundsCenter)) //No placing left of center for player 2.
            {
                return;
            }

            //Determine if the LMB has been clicked, and set the piece's position to reflect the mouse position.
            if (input.isLMBDown && input.previousMouseState.LeftButton == ButtonState.Released)
            {
                currentPlayer.Pieces[numPieces - currentPlayer.PiecesLeft].Visible = true;
                currentPlayer.Pieces[numPieces - currentPlayer.PiecesLeft].Position = input.currentMousePosition;
            }
            else if (input.isLMBDown && input.previousMouseState.LeftButton == ButtonState.Pressed)
            {
                currentPlayer.Pieces[numPieces - currentPlayer.PiecesLeft].Position = input.currentMousePosition;
            }
            else if (!input.isLMBDown && input.previousMouseState.LeftButton == ButtonState.Pressed && currentPlayer.Pieces[numPieces - currentPlayer.PiecesLeft].Visible)
            {
                // Reached only on a release after an in-bounds press has shown the piece. Lowering
                // the count moves the next press on to the next piece.
                AudioManager.PlaySound("Draw");
                currentPlayer.PiecesLeft -= 1;
            }
        }

        /// <summary>
        /// Disables all six buttons.
        /// </summary>
        private void DisablePowerUps()
        {
            foreach(KeyValuePair<string, Button> button in buttons)
            {
                button.Value.Enabled = false;
            }
            return;
        }

        /// <summary>
        /// Enables only the given player's buttons whose powerup count is above zero; callers
        /// disable all buttons first.
        /// </summary>
        private void EnablePowerUps(Player player)
        {
            foreach (KeyValuePair<string, Button> button in buttons)
            {
                if (player.Owner == button.Value.Owner && player.powerups[PowerUpButtonLookup[button.Key]] > 0)
                    button.Value.Enabled = true;
            }
            return;
        }

        /// <summary>
        /// Subscribes the game to all twenty pieces' events. RemovePieceFromGame and
        /// PlayerPiece_Collision detach them again piece by piece.
        /// </summary>
        private void RegisterPieceEventHandlers()
        {
            for (int i = 0; i < numPieces; ++i)
            {
                //Player 1's pieces.
                players[0].Pieces[i].Clicked += PlayerPiece_Clicked;
                players[0].Pieces[i].Released += PlayerPiece_Released;
                players[0].Pieces[i].Collision += PlayerPiece_Collision;
                players[0].Pieces[i].MouseDown += PlayerPiece_MouseDown;

                //Player 2's pieces.
                players[1].Pieces[i].Clicked += PlayerPiece_Clicked;
                players[1].Pieces[i].Released += PlayerPiece_Released;
                players[1].Pieces[i].Collision += PlayerPiece_Collision;
                players[1].Pieces[i].MouseDown += PlayerPiece_MouseDown;
            }
        }

        /// <summary>
        /// Wires each button's click to the handler for its powerup kind. Both players' buttons
        /// share a handler, which checks the button's owner.
        /// </summary>
        private void RegisterButtonEventHandlers()
        {
            buttons[powerupButtons[0]].Clicked += Accuracy_Clicked;
            buttons[powerupButtons[3]].Clicked += Accuracy_Clicked;

            buttons[powerupButtons[1]].Clicked += Size_Clicked;
            buttons[powerupButtons[4]].Clicked += Size_Clicked;

            buttons[powerupButtons[2]].Clicked += Breakthrough_Clicked;
            buttons[powerupButtons[5]].Clicked += Breakthrough_Clicked;
        }

        /// <summary>
        /// Detaches the same handlers. ResetGame calls this before registering again, so no handler
        /// is added twice, including on buttons whose last use had already detached it.
        /// </summary>
        private void UnregisterButtonEventHandlers()
        {
            buttons[powerupButtons[0]].Clicked -= Accuracy_Clicked;
            buttons[powerupButtons[3]].Clicked -= Accuracy_Clicked;

            buttons[powerupButtons[1]].Clicked -= Size_Clicked;
            buttons[powerupButtons[4]].Clicked -= Size_Clicked;

            buttons[powerupButtons[2]].Clicked -= Breakthrough_Clicked;
            buttons[powerupButtons[5]].Clicked -= Breakthrough_Clicked;
        }

        /// <summary>
        /// Starts the aim line at the mouse when the current player presses on one of their own
        /// pieces. It does nothing while a powerup is being applied, when a click chooses a piece
        /// instead of aiming.
        /// </summary>
        private void PlayerPiece_MouseDown(Piece sender, EventArgs e)
        {
            if (currentPlayer.Owner != sender.Owner) return;
            if (State == GameState.ApplyingPowerup) return;

            Line.isDrawing = true;
            Line.Visible = true;
            Line.Instance.AddPointToLine(new Vector2(input.currentMousePosition.X, input.currentMousePosition.Y));
        }

        /// <summary>
        /// Ends the aim line. In a turn state it also launches the released piece using the drag
        /// distance and the time the button was held, makes it the active piece, and switches to
        /// GamePlaying so Update follows the shot. A release while applying a powerup only ends the
        /// line.
        /// </summary>
        private void PlayerPiece_Released(Piece sender, EventArgs e)
        {
            if (currentPlayer.Owner != sender.Owner) return;
                
            Line.isDrawing = false;
            Line.Instance.AddPointToLine(new Vector2(input.currentMousePosition.X, input.currentMousePosition.Y));

            if (State == GameState.PlayerOneTurn || State == GameState.PlayerTwoTurn)
            {
                sender.Moving = true;
                sender.SetMoveAmount(input.lmbDragAmount.X, input.lmbDragAmount.Y, input.lmbDownTime);
                activePiece = sender;

                State = GameState.GamePlaying;
                Random r = new Random();
                // Next(1, 6) returns 1 to 5, selecting one of five laser sounds.
                AudioManager.PlaySound("Laser"+r.Next(1, 6).ToString());
            }
        }

        /// <summary>
        /// Acts only while ApplyingPowerup. The first toggled button found is untoggled and its
        /// powerup spent on the clicked piece. Play then returns to the current player's turn
        /// state, whether or not a button was toggled.
        /// </summary>
        private void PlayerPiece_Clicked(Piece sender, EventArgs e)
        {
            if (currentPlayer.Owner != sender.Owner) return;

            if (State == GameState.ApplyingPowerup)
            {
                //Check the buttons, to see if one is toggled. Decrement the count if toggled - since the player has used a powerup.
                Powerup pwrUp;
                foreach(KeyValuePair<string, Button> button in buttons)
                {
                    if (button.Value.isToggled)
                    {
                        button.Value.isToggled = false;

                        switch(button.Key)
                        {
                            case "btn_powerupPlayer1Accuracy":
                            case "btn_powerupPlayer2Accuracy":
                                // When the last one is being spent, the current player's button is
                                // disabled and detached so it cannot be chosen again until
                                // ResetGame rewires it.
                                if (currentPlayer.powerups[PowerupType.Accuracy] == 1)
                                {
                                    if (currentPlayer.Owner == Owner.Player1)
                                    {
                                        btn_powerupPlayer1Accuracy.Enabled = false;
                                        btn_powerupPlayer1Accuracy.Clicked -= Accuracy_Clicked;
                                        btn_powerupPlayer1Accuracy.ResetToDefaultTexture();
                                    }
                                    if (currentPlayer.Owner == Owner.Player2)
                                    {
                                        btn_powerupPlayer2Accuracy.Enabled = false;
                                        btn_powerupPlayer2Accuracy.Clicked -= Accuracy_Clicked;
                                        btn_powerupPlayer2Accuracy.ResetToDefaultTexture();
                                    }
                                }

                                // The count drops once per use; EnablePowerUps reads it on every
                                // turn frame.
                                currentPlayer.powerups[PowerupType.Accuracy]--;
                                AudioManager.PlaySound("Accuracy");

                                pwrUp = new AccuracyPowerup();
                                break;

                            case "btn_powerupPlayer1Size":
                            case "btn_powerupPlayer2Size":
                                if (currentPlayer.powerups[PowerupType.Growth] == 1)
                                {
                                    if (currentPlayer.Owner == Owner.Player1)
                                    {
                                        btn_powerupPlayer1Size.Enabled = false;
                                        btn_powerupPlayer1Size.Clicked -= Size_Clicked;
                                        btn_powerupPlayer1Size.ResetToDefaultTexture();
                                    }
                                    if (currentPlayer.Owner == Owner.Player2)
                                    {
                                        btn_powerupPlayer2Size.Enabled = false;
                                        btn_powerupPlayer2Size.Clicked -= Size_Clicked;
                                        btn_powerupPlayer2Size.ResetToDefaultTexture();
                                    }
                                }

                                currentPlayer.powerups[PowerupType.Growth]--;
                                AudioManager.PlaySound("Size");

                                pwrUp = new SizePowerup();
                                break;

                            case "btn_powerupPlayer1Breakthrough":
                            case "btn_powerupPlayer2Breakthrough":
                                if (currentPlayer.powerups[PowerupType.Breakthrough] == 1)
                                {
                                    if (currentPlayer.Owner == Owner.Player1)
                                    {
                                        btn_powerupPlayer1Breakthrough.Enabled = false;
                                        btn_powerupPlayer1Breakthrough.Clicked -= Breakthrough_Clicked;
                                        btn_powerupPlayer1Breakthrough.ResetToDefaultTexture();
                                    }
                                    if (currentPlayer.Owner == Owner.Player2)
                                    {
                                        btn_powerupPlayer2Breakthrough.Enabled = false;
                                        btn_powerupPlayer2Breakthrough.Clicked -= Breakthrough_Clicked;
                                        btn_powerupPlayer2Breakthrough.ResetToDefaultTexture();
                                    }
                                }

                                currentPlayer.powerups[PowerupType.Breakthrough]--;
                                AudioManager.PlaySound("Breakthrough");

                                pwrUp = new BreakthroughPowerup();
                                break;

                           // Keys come from powerupButtons; any other key leaves pwrUp null, and
                           // the check below throws.
                           default:
                                pwrUp = null;
                                break;
                        }

                        if (pwrUp != null)
                            sender.ApplyPowerup(pwrUp);
                        else
                            throw new Exception("PlayerPiece_Clicked: pwrUp == null. Correct powerup button could not be found.");

                        // Only one powerup is spent per click.
                        break;
                    }
                }

                //Set gameState back.
                if (currentPlayer.Owner == Owner.Player1)
                    State = GameState.PlayerOneTurn;
                else if (currentPlayer.Owner == Owner.Player2)
                    State = GameState.PlayerTwoTurn;
                else
                    State = GameState.None;
            }
        }

        /// <summary>
        /// When an opponent's piece reports a collision, its handlers are detached so it stops
        /// answering events. A random one of seven explosion sounds plays for either side.
        /// </summary>
        private void PlayerPiece_Collision(Piece sender, EventArgs e)
        {
            if (sender.Owner != currentPlayer.Owner)
            {
                sender.Collision -= PlayerPiece_Collision;
                sender.Clicked -= PlayerPiece_Clicked;
                sender.Released -= PlayerPiece_Released;
                sender.MouseDown -= PlayerPiece_MouseDown;
            } 

            Random r = new Random();
            AudioManager.PlaySound("Explosion" + r.Next(1, 8).ToString());
        }

        /// <summary>
        /// Ignores the other player's buttons. Otherwise it clears the toggle on the size and
        /// breakthrough buttons, so only one kind stays selected, and enters ApplyingPowerup, where
        /// the next click on one of the player's own pieces spends the powerup.
        /// </summary>
        private void Accuracy_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            if (currentPlayer.Owner != button.Owner) return;

            foreach(KeyValuePair<string, Button> pair in buttons)
            {
                if (pair.Key == "btn_powerupPlayer1Size" || pair.Key == "btn_powerupPlayer2Size" ||
                    pair.Key == "btn_powerupPlayer1Breakthrough" || pair.Key == "btn_powerupPlayer2Breakthrough" && pair.Value.isToggled)
                {
                    pair.Value.isToggled = false;
                }
            }

            AudioManager.PlaySound("PowerupClick");
            Debug.WriteLine("Accuracy powerup!!");

            State = GameState.ApplyingPowerup;
        }

        /// <summary>
        /// Same as Accuracy_Clicked, but clears the accuracy and breakthrough toggles instead.
        /// </summary>
        private void Size_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            if (currentPlayer.Owner != button.Owner) return;

            foreach (KeyValuePair<string, Button> pair in buttons)
            {
                if (pair.Key == "btn_powerupPlayer1Accuracy" || pair.Key == "btn_powerupPlayer2Accuracy" ||
                    pair.Key == "btn_powerupPlayer1Breakthrough" || pair.Key == "btn_powerupPlayer2Breakthrough" && pair.Value.isToggled)
                {
                    pair.Value.isToggled = false;
                }
            }
            AudioManager.PlaySound("PowerupClick");
            Debug.WriteLine("Size powerup!!");
            
            State = GameState.ApplyingPowerup;
        }

        /// <summary>
        /// Same as Accuracy_Clicked, but clears the size and accuracy toggles instead.
        /// </summary>
        private void Breakthrough_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            if (currentPlayer.Owner != button.Owner) return;

            foreach (KeyValuePair<string, Button> pair in buttons)
            {
                if (pair.Key == "btn_powerupPlayer1Size" || pair.Key == "btn_powerupPlayer2Size" ||
                    pair.Key == "btn_powerupPlayer1Accuracy" || pair.Key == "btn_powerupPlayer2Accuracy" && pair.Value.isToggled)
                {
                    pair.Value.isToggled = false;
                }
            }

            AudioManager.PlaySound("PowerupClick");
            Debug.WriteLine("Breakthrough powerup!!");
            
            State = GameState.ApplyingPowerup;
        }

        /// <summary>
        /// Moves the bonus to a random visible piece of the player not currently shooting. The
        /// previous bonus piece first gets its default texture and a Points value of 1 back. If the
        /// opponent has no pieces left, it returns without choosing a new bonus.
        /// </summary>
        private void ChooseBonusPiece()
        {
            if (bonusPiece != null)
            {
                bonusPiece.RevertToDefaultTexture();
                bonusPiece.Points = 1;
            }

            if ((currentPlayer.Owner == Owner.Player1 ? players[1].PiecesLeft : players[0].PiecesLeft) <= 0)
                return;

            Random ranGenerator = new Random();

            // Draws random indices until a visible piece comes up. The loop ends only if some
            // opponent piece is visible, which the PiecesLeft check above is used to ensure.
            do
            {
                bonusPiece = (currentPlayer.Owner == Owner.Player1 ? players[1].Pieces : players[0].Pieces)[ranGenerator.Next(0, numPieces)];
            } while (!bonusPiece.Visible);

            bonusPiece.ApplyPowerup(new BonusPowerup());
        }

        /// <summary>
        /// The match ends when either side has no pieces left. Since each shot removes the
        /// shooter's piece too, a player shooting their last piece ends the game even without a
        /// hit.
        /// </summary>
        public bool DidPlayerWin()
        {
            if (players[0].PiecesLeft <= 0 || players[1].PiecesLeft <= 0) return true;
            return false;
        }

        /// <summary>
        /// Returns to placement with player 1 first. Player data, counts, markers, pieces and the
        /// aim line are reset, and the button handlers are rewired. Piece handlers are registered
        /// again when placement ends.
        /// </summary>
        public void ResetGame()
        {
            State = GameState.GameSetup;

            currentPlayer = players[0];
            players[0].ResetPlayer();
            players[0].PiecesLeft = numPieces;

            players[1].ResetPlayer();
            players[1].PiecesLeft = numPieces;

            player1Marker.Visible = false;
            player2Marker.Visible = false;

            UnregisterButtonEventHandlers();
            RegisterButtonEventHandlers();

            for (int i = 0; i < numPieces; ++i)
            {
                players[0].Pieces[i].Reset();
                players[1].Pieces[i].Reset();
            }

            Line.Visible = false;
            Line.isDrawing = false;
            Line.Instance.ClearLine();
        }

        /// <summary>
        /// Draws the powerup counts above each button, then the UI, all pieces, the placement
        /// prompt during setup, and the aim line as the line texture at each recorded point.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            batch.DrawString(gameFont, players[0].powerups[PowerupType.Accuracy].ToString(), new Vector2(45, 27), Color.Black);
            batch.DrawString(gameFont, players[0].powerups[PowerupType.Growth].ToString(), new Vector2(120, 27), Color.Black);
            batch.DrawString(gameFont, players[0].powerups[PowerupType.Breakthrough].ToString(), new Vector2(195, 27), Color.Black);

            batch.DrawString(gameFont, players[1].powerups[PowerupType.Accuracy].ToString(), new Vector2(viewport.Width/2 + 195, 27), Color.Black);
            batch.DrawString(gameFont, players[1].powerups[PowerupType.Growth].ToString(), new Vector2(viewport.Width/2 + 265, 27), Color.Black);
            batch.DrawString(gameFont, players[1].powerups[PowerupType.Breakthrough].ToString(), new Vector2(viewport.Width/2 + 345, 27), Color.Black);

            DrawUI(batch);

            //Draw the Sprites
            for (int i = 0; i < numPieces; ++i)
            {
                players[0].Pieces[i].Draw(batch);
                players[1].Pieces[i].Draw(batch);
            }

            switch(State)
            {
                case GameState.None:
                    break;
                case GameState.GameSetup:
                    batch.DrawString(gameFontLarge, 
                        "      " + currentPlayer.Name + ",\n"
                        + " Place your pieces. \n"
                        + "       " + currentPlayer.PiecesLeft + " left.", 
                        new Vector2(viewport.Width/2 - 150, viewport.Height/2 - 150), Color.Black); 
                    break;
                case GameState.ApplyingPowerup:
                    break;
                case GameState.GamePlaying:
                    break;
                case GameState.PlayerOneTurn:
                    break;
                case GameState.PlayerTwoTurn:
                    break;
                case GameState.GameOver:
                    break;
            }

            if (Line.Visible)
            {
                foreach (Vector2 v in Line.Instance.GetLinePoints())
                    batch.Draw(Line.Instance.GetTexture(), v, Color.White);
            }
        }

        /// <summary>
        /// Markers and buttons draw through the SpriteBatch property, scores through the batch
        /// argument. The scores sit to the left and right of the viewport centre, for example at x
        /// 305 and 470 for a width of 800.
        /// </summary>
        private void DrawUI(SpriteBatch batch)
        {
            player1Marker.Draw(SpriteBatch);
            player2Marker.Draw(SpriteBatch);

            btn_powerupPlayer1Accuracy.Draw(SpriteBatch);
            btn_powerupPlayer2Accuracy.Draw(SpriteBatch);
            btn_powerupPlayer1Breakthrough.Draw(SpriteBatch);
            btn_powerupPlayer2Breakthrough.Draw(SpriteBatch);
            btn_powerupPlayer1Size.Draw(SpriteBatch);
            btn_powerupPlayer2Size.Draw(SpriteBatch);

            batch.DrawString(gameFontLarge, players[0].Score.ToString(), new Vector2(viewport.Width / 2 - 95, -15), Color.Black);
            batch.DrawString(gameFontLarge, players[1].Score.ToString(), new Vector2(viewport.Width / 2 + 70, -15), Color.Black);
        }
    }
}
