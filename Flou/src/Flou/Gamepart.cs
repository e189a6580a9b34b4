/*
 * Runs the end-of-run overlays for a play screen and sends scores to a per-mode online
 * leaderboard. Gamepart builds a reset overlay and a score overlay in LoadContent, and each Update
 * routes Back presses and taps to the visible one, which leads to Restart or Quit. ScoreScreen
 * opens an on-screen keyboard when its submit area is tapped and clips the entered name. It then
 * hands the client and score to a thread-pool worker that picks a leaderboard by GameType. The
 * response callback clears the submitting flag and either leaves for the leaderboard or sets an
 * error flag that Draw shows.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using Flou.Mogade;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Flou.Storymode;

namespace Flou
{
    /// <summary>
    /// Subclasses supply Begin, End and Draw; an override of LoadContent that skips the base call
    /// leaves both overlays null, and Update must run before either Show setter so gameTime is set.
    /// </summary>
    abstract public class Gamepart : IGamepart
    {

        public abstract void Begin(GameTime gameTime);
        public abstract void End(GameTime gameTime);
        public abstract void Draw(SpriteBatch spriteBatch, GameTime gameTime);

        public GameType GameType { get; set; }

        /// <summary>
        /// The FlouGame object, which just reflects this gameobject.
        /// </summary>
        public FlouGame Game { get; set; }
        /// <summary>
        /// The handler of all assets, which need to be loaded/unloaded at once.
        /// </summary>
        public ContentManager Content { get; set; }

        /// <summary>
        /// The device for drawing the shapes and images.
        /// </summary>
        public GraphicsDeviceManager Graphics { get; set; }

        /// <summary>
        /// Null sends Quit to the main menu; any value sends it to the story menu instead.
        /// </summary>
        public int? Level { get; set; }

        public int RandomSeed { get; set; }

        public bool Finished { get; set; }
        public int TotalScore { get; set; }
        public IList<Collectable> Collectables { get; set; } 

        public bool Paused { get; set; }
        public bool Tutorial { get; set; }
        public bool HandlesBackButton { get; set; }

        private bool _showReset;
        /// <summary>
        /// Setting true begins and updates the reset overlay with the gameTime stored by the latest
        /// Update and claims the Back button; setting false only stores the flag.
        /// </summary>
        public bool ShowReset
        {
            get
            {
                return _showReset;
            }
            set
            {
                _showReset = value;
                if (value)
                {
                    _resetScreen.Begin(gameTime);
                    _resetScreen.Update(gameTime);
                    HandlesBackButton = true;
                }
            }
        }

        private bool _showPointScreen;
        /// <summary>
        /// Works like ShowReset but for the score overlay; Update gives this overlay precedence
        /// when both flags are true.
        /// </summary>
        public bool ShowPointScreen
        {
            get
            {
                return _showPointScreen;
            }
            set
            {
                _showPointScreen = value;
                if (value)
                {
                    _scoreScreen.Begin(gameTime);
                    _scoreScreen.Update(gameTime);
                    HandlesBackButton = true;
                }
            }
        }
        protected ResetScreen _resetScreen;
        protected ScoreScreen _scoreScreen;
        /// <summary>
        /// Copy of the latest Update argument, kept so the Show setters have a time to pass to the
        /// overlays.
        /// </summary>
        protected GameTime gameTime;
        public virtual void LoadContent()
        {
            _resetScreen = new ResetScreen();
            _resetScreen.Content = Content;
            _resetScreen.LoadContent();

            _scoreScreen = new ScoreScreen();
            _scoreScreen.Game = Game;
            _scoreScreen.Content = Content;
            _scoreScreen.GameType = GameType;
            _scoreScreen.Gamepart = this;
            _scoreScreen.LoadContent();
        }

        public virtual void Update(GameTime gameTime)
        {
            this.gameTime = gameTime;
            if (ShowReset || ShowPointScreen)
            {
                // Back quits, but the frame still goes on to tap handling below.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    Quit();
                }

                var currentScreen = _resetScreen;
                if (ShowPointScreen)
                {
                    currentScreen = _scoreScreen;
                }
                bool hasPressed = false;
                var checkPosition = Vector2.Zero;
                // Drains every queued gesture so none carry into the next frame; when several taps
                // are queued only the last position is kept.
                while (TouchPanel.IsGestureAvailable)
                {
                    var g = TouchPanel.ReadGesture();
                    if(g.GestureType == GestureType.Tap)
                    {
                        checkPosition = g.Position;
                        hasPressed = true;
                    }
                }

                // Without a tap the position stays (0,0), which lies outside the score overlay's
                // submit area, so no submission starts.
                currentScreen.Update(gameTime, checkPosition);

                if (hasPressed)
                {
                    // Restart is tested before Quit; on the score overlay a tap at (100,240)
                    // misses restart (y 155–229) and hits quit (x 80–224, y 235–309).
                    if (currentScreen.RestartButtonRectangle.Contains(new Microsoft.Xna.Framework.Point((int)checkPosition.X, (int)checkPosition.Y)))
                    {
                        Restart();
                    }
                    else if (currentScreen.QuitButtonRectangle.Contains(new Microsoft.Xna.Framework.Point((int)checkPosition.X, (int)checkPosition.Y)))
                    {
                        Quit();
                    }
                }
            }
        }

        public virtual void Quit()
        {
            if (!Level.HasValue)
            {
                Game.GotoMainMenu();
            }
            else
            {
                Game.GotoStoryMainMenu();
            }
        }

        /// <summary>
        /// Resets both overlays and clears all three flags; the false setters only store the value,
        /// so no Begin runs.
        /// </summary>
        public virtual void Restart()
        {
            _resetScreen.Restart();
            _scoreScreen.Restart();
            HandlesBackButton = false;
            ShowPointScreen = false;
            ShowReset = false;
        }
    }

    /// <summary>
    /// Adds the score, the submit button, a loading icon and an error text to the reset overlay,
    /// and submits through a keyboard prompt and a background save.
    /// </summary>
    public class ScoreScreen : ResetScreen
    {
        #region Variables

        private const string ErrorMessage = "Failed to save highscore, \ncheck your internet connection or \ntry again later.";
        
        private Texture2D _loadingTexture;
        private SpriteFont _font;

        private Microsoft.Xna.Framework.Color _textColor;

        private bool _submittingHighscore;
        private bool _isErrorMessageVisible;
        private float _loadingRotation;

        private Texture2D _submitHighScoreTexture;

        #endregion Variables

        #region Properties

        public string Message { get; set; }
        public IGamepart Gamepart { get; set; }

        #endregion Properties

        public override void LoadContent()
        {
            base.LoadContent();

            // These replace the base rectangles so Gamepart's hit tests match this overlay's
            // layout.
            _restartButtonRectangle = new Rectangle(80, 155, 260, 75);
            _quitButtonRectangle = new Rectangle(80, 235, 145, 75);

            _font = Content.Load<SpriteFont>("Highscore//scoreFont");
            _submitHighScoreTexture = Content.Load<Texture2D>("Highscore//submitscore");
            ResetScreenBg.Texture = Content.Load<Texture2D>("Highscore//ScoreScreenBg");
            _textColor = Color.White;

            _loadingTexture = Content.Load<Texture2D>("Highscore//loadingicon");
        }

        private Vector2 SubmitHighscoreButtonPosition = new Vector2(560, 237);
        /// <summary>
        /// The submit tap area spans x 570–699 and y 240–329, around the button drawn at 560,237.
        /// </summary>
        private static readonly Rectangle HighScoreRectangle = new Rectangle(570, 240, 130, 90);
        private static readonly Vector2 LoadingPosition = new Vector2(380, 185);

        public override void Update(GameTime gameTime, Vector2 position)
        {
            base.Update(gameTime);

            // Alpha rises from 0 to 255 over the first second after _start and then stays at 255;
            // for example, 500 ms gives 127.5, cast to 127.
            _textColor = Color.FromNonPremultiplied(255, 255, 255, (byte)Math.Min(255, (gameTime.TotalGameTime.TotalMilliseconds - _start.TotalMilliseconds) / 1000 * 255));

            // While a submission is in flight, taps on the submit area are ignored.
            if (!_submittingHighscore)
            {
                if (HighScoreRectangle.Contains(new Microsoft.Xna.Framework.Point((int)position.X, (int)position.Y)))
                {
                    // The network state is rechecked on every tap, and the shared flag on FlouGame
                    // is updated with it.
                    FlouGame.IsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
                    if (!FlouGame.IsNetworkAvailable)
                    {
                        System.Windows.MessageBox.Show("No network found. Check your internet connection and try submitting again.");
                    }
                    else
                    {
                        // The Guide check avoids opening a second keyboard while one is already
                        // showing.
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                            Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(PlayerIndex.One, "Game Over",
                                                                               "Please enter a name for the leaderboard.",
                                                                               "", GetText, gameTime);
                    }
                }
            }
            else
            {
                _loadingRotation += 0.05f;
            }
        }

        private void GetText(IAsyncResult ar)
        {
            // Runs as the keyboard's async callback once the player confirms or dismisses the
            // prompt.
            var text = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(ar);
            // A dismissed keyboard returns null, so nothing is sent and the overlay stays ready
            // for another tap.
            if (text == null)
            {
                // canceled
            }
            else
            {
                // Names are cut to 30 characters, so a 35-character name keeps only its first 30.
                if (text.Length > 30)
                {
                    text = text.Substring(0, 30);
                }

                SubmitHighscore(text);
            }
        }


        private void SubmitHighscore(string username)
        {
            // Set first so Update stops opening keyboards and Draw shows the loading icon.
            _submittingHighscore = true;
            _isErrorMessageVisible = false;

            var points = Gamepart.TotalScore;
            // The points are stored twice, as the number and as its string in Data.
            var score = new global::Mogade.Score { Data = points.ToString(), Dated = DateTime.Now, Points = points, UserName = username };
            global::Mogade.WindowsPhone.IMogadeClient client;
            // Ensures client is instantiated
            try
            {
                client = MogadeConnection.GetInstance();
            }
            catch
            {
                // On failure the flag is cleared again so the player can retry.
                System.Windows.MessageBox.Show("Error initializing highscore connection. Please restart the game to enable highscores.", "Error occured.", System.Windows.MessageBoxButton.OK);

                _submittingHighscore = false;
                return;
            }

            // The client goes at index 0 and the score at index 1; SaveHighscore reads them back
            // in that order.
            object[] clientAndScore = { client, score };
            // Queued on the thread pool so the network call runs off the game loop.
            ThreadPool.QueueUserWorkItem(SaveHighscore, clientAndScore);
        }

        private void SaveHighscore(object state)
        {
            var score = (global::Mogade.Score)((object[])state)[1];
            var client = (global::Mogade.WindowsPhone.IMogadeClient)((object[])state)[0];

            // Each supported GameType maps to its own leaderboard key; any other type throws
            // instead of saving.
            switch (GameType)
            {
                case GameType.Runner:
                    client.SaveScore(MogadeConnection.FlowLeaderBoardKey, score, ScoreResponseHandler);
                    break;
                case GameType.Asteroid:
                    client.SaveScore(MogadeConnection.AsteroidLeaderBoardKey, score, ScoreResponseHandler);
                    break;
                case GameType.Build:
                    client.SaveScore(MogadeConnection.BuildLeaderBoardKey, score, ScoreResponseHandler);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            };
        }

        private void ScoreResponseHandler(global::Mogade.Response<global::Mogade.SavedScore> response)
        {
            // Clearing the flag re-enables the submit area and hides the loading icon, whatever
            // the result.
            _submittingHighscore = false;
            if (response != null && response.Success == true)
            {
                Game.GotoMainMenuAndShowLeaderboard(response.Data, GameType);
            }
            else
            {
                // A null response counts as a failure just as an unsuccessful one does.
                _isErrorMessageVisible = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // "N0" adds group separators and drops decimals, so 12345 shows as 12,345 in an
            // English culture.
            var points = TotalScore.ToString("N0");
            var fontLength = _font.MeasureString(points);
            // Centres the text on x = 660; a 100-pixel-wide string starts at 610.
            Vector2 drawPosition = new Vector2(660 - fontLength.X / 2, 150);

            // The base overlay is drawn first, so the elements below appear on top of it in their
            // own sprite batch.
            base.Draw(spriteBatch, gameTime);
            spriteBatch.Begin();
            spriteBatch.Draw(_submitHighScoreTexture, SubmitHighscoreButtonPosition, Color.White);
            spriteBatch.DrawString(_font, points, drawPosition, _textColor);

            if(_isErrorMessageVisible)
            {
                // The error text uses the fading colour and starts at the screen's top-left
                // corner.
                spriteBatch.DrawString(_font, ErrorMessage, Vector2.Zero, _textColor);
            }

            if (_submittingHighscore)
            {
                var loadingOrigin = new Vector2(_loadingTexture.Width / 2, _loadingTexture.Height / 2);
                spriteBatch.Draw(_loadingTexture, LoadingPosition + loadingOrigin, null, Color.White, _loadingRotation, loadingOrigin, 1, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }
    }
}
