/*
 * Hosts every game part: main menu, runner, asteroid, build, story menu and pause menu, all as
 * IGamepart objects. It forwards Update and Draw to the current part and handles the back button
 * and pausing. Switching goes through GotoGamePart, which starts a fade: Update darkens a black
 * overlay over InTransitionLength ms, swaps in the waiting part, then lightens the overlay over
 * OutTransitionLength ms, while Draw paints it on top. Player data and configuration are loaded at
 * start and saved on exit, and a static flag tracks network availability.
 */
#region Usings
using System;
using Flou.AsteroidDefence;
using Flou.Buildgame;
using Flou.StoryMenu;
using FlouRunner;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media; 
using System.Net.NetworkInformation;
#endregion

namespace Flou
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class FlouGame : Microsoft.Xna.Framework.Game
    {
        #region Constants

        /// <summary>
        /// Fade durations in milliseconds: darkening before the swap, lightening after it.
        /// </summary>
        private const int InTransitionLength = 400;
        private const int OutTransitionLength = 200;

        #endregion  

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private Menu _storyMenu;
        private Texture2D _odiossplash;
        /// <summary>
        /// The part that receives Update and Draw; _nextGamePart and _nextStage wait until the
        /// fade-in ends.
        /// </summary>
        private IGamepart _currentGamepart;
        private GameStage _currentStage;
        private IGamepart _nextGamePart;
        private GameStage _nextStage;
        private PauseMenu _pauseMenu;
        public static AsteroidGame asteroidGame;
        public static Menu Menu;
        public static Runner runnerGame;
        private bool _isPaused = false;
        private Flou.MainMenu.StartMenu _mainMenu;
        public static BuildGame buildGame;

        private Texture2D _blackTexture;
        /// <summary>
        /// Milliseconds spent in the current fade phase; reset to 0 at each phase change.
        /// </summary>
        private int _transitionTime = 0;
        private bool _transitionInOnGoing;
        private bool _transitionOutOnGoing;
        private float _transitionalpha;
        private SoundEffect _backgroundSE;

        public FlouGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;
            Content.RootDirectory = "Content";
            // 333333 ticks of 100 ns is about 33.3 ms, a target of roughly 30 updates per second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            InactiveSleepTime = TimeSpan.FromSeconds(1);
 
            // Note we enable only hold gesture here
            TouchPanel.EnabledGestures =
                GestureType.Hold;
 
            // Find out if the network is available
            IsNetworkAvailable =
                NetworkInterface.GetIsNetworkAvailable();

            NetworkChange.NetworkAddressChanged +=
                NetworkChangeNetworkAddressChanged;


        }
         
        static void NetworkChangeNetworkAddressChanged(object sender, EventArgs e)
        {
            // Update IsNetworkAvailable when the
            // NetworkAddressChanged is raised
            IsNetworkAvailable =
                NetworkInterface.GetIsNetworkAvailable();
        }

        protected override void OnDeactivated(Object sender, EventArgs args)
        {
            base.OnDeactivated(sender, args);

            // A part showing its point screen or reset screen is left running when the app loses
            // focus; any other current part is paused.
            if (_currentGamepart != null && !_currentGamepart.ShowPointScreen && !_currentGamepart.ShowReset)
            {
                Pause(); 
            } 
        }

        protected override void OnActivated(Object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            Flou.SoundController.Current.UpdateState();

            // Find out if the network is available
            IsNetworkAvailable =
                NetworkInterface.GetIsNetworkAvailable();
        }

        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);

            Configuration.Save();
            Playerdata.Save();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /**
         * Initialoi, ladataan kuvat ja taustamusiikki ja aloitusvalikko.
         */
        protected override void LoadContent()
        {

            spriteBatch = new SpriteBatch(GraphicsDevice);
            // The splash is drawn and presented at once, so it is visible while the rest of
            // LoadContent runs.
            _odiossplash = Content.Load<Texture2D>("elsanix");

            spriteBatch.Begin();
            spriteBatch.Draw(_odiossplash, Vector2.Zero, Color.White);
            spriteBatch.End();
            GraphicsDevice.Present();

            _backgroundSE = Content.Load<SoundEffect>(@"Music\menu");

            // The three games are kept in static fields so other code can reach them through
            // FlouGame.
            runnerGame = new Runner() { GameType = Flou.GameType.Runner };
            asteroidGame = new AsteroidGame() { GameType = Flou.GameType.Asteroid };
            buildGame = new BuildGame() { GameType = Flou.GameType.Build };
            _mainMenu = new Flou.MainMenu.StartMenu();

            InitializeGamePart(_mainMenu);
            InitializeGamePart(runnerGame);
            InitializeGamePart(asteroidGame);
            InitializeGamePart(buildGame);
            _blackTexture = new Texture2D(GraphicsDevice, 1, 1);
            _blackTexture.SetData(new[] { Color.Black });

            _storyMenu = InitializeGamePart(new Menu());
            Menu = _storyMenu;
            _pauseMenu = InitializeGamePart(new PauseMenu());

            // Replaces the Hold gesture set in the constructor; from here on only taps and flicks
            // are read.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Flick;
            
            //load stuff
            Playerdata.Load();
            Configuration.Load();
            SoundController.Current.PlayBackgroundMusic(_backgroundSE);
        }

        /// <summary>
        /// Gives a part the shared content manager, graphics and game before it loads its content.
        /// Returning the argument as T keeps its concrete type, which the pause and story menu
        /// fields rely on.
        /// </summary>
        public T InitializeGamePart<T>(T part) where T : IGamepart
        {
            part.Content = Content;
            part.Graphics = graphics;
            part.Game = this;
            part.LoadContent();

            return part;
        }

        /**
         * Unloadcontent
         */
        protected override void UnloadContent()
        {
        }

        /**
         * Update, joka mm. käsittelee pelin taukomenut ja muut mahdolliset animaatiot.
         */
        protected override void Update(GameTime gameTime)
        {


            // Back is handled here only when no part is current or the current part does not claim
            // the button.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                && (_currentGamepart == null || !_currentGamepart.HandlesBackButton))
            {
                if ((_currentStage == GameStage.ElsanixSplash || _currentStage == GameStage.FlouSplash || _currentStage == GameStage.MainMenu))
                {
                    Exit();
                }
                else if (_currentStage == GameStage.StoryMenu)
                {
                    GotoMainMenu();
                    // Returning skips the rest of this update, including the current part's
                    // Update.
                    return;
                }
                else
                {
                    // In any other stage Back toggles the pause. It resumes if paused; otherwise
                    // it pauses only the asteroid, third-mode and runner stages.
                    if (_isPaused)
                    {
                        UnPause();
                    }
                    else if (_currentStage == GameStage.Asteroid || _currentStage == GameStage.Thirdmode || _currentStage == GameStage.Runner)
                    {
                        Pause();
                    }
                }
            }

            if (_isPaused)
            {
                _pauseMenu.Update(gameTime);

                // While paused, each tap is tested against the three pause buttons in order; a tap
                // outside them does nothing.
                while (TouchPanel.IsGestureAvailable)
                {
                    GestureSample gesture = TouchPanel.ReadGesture();

                    if (gesture.GestureType == GestureType.Tap)
                    {
                        if (_pauseMenu.ContinueButtonRectangle.Contains(new Point((int)gesture.Position.X, (int)gesture.Position.Y)))
                        {
                            UnPause();
                        }
                        else if (_pauseMenu.ResetButtonRectangle.Contains(new Point((int)gesture.Position.X, (int)gesture.Position.Y)))
                        {
                            // Restart runs before UnPause so the part resumes from its reset
                            // state.
                            if (_currentGamepart != null) _currentGamepart.Restart();

                            UnPause();
                        }
                        else if (_pauseMenu.QuitButtonRectangle.Contains(new Point((int)gesture.Position.X, (int)gesture.Position.Y)))
                        {
                            // Quit returns to the menu the player came from: the story menu when
                            // story mode is active, otherwise the main menu.
                            if (IsStoryModeActive)
                            {
                                UnPause();
                                GotoStoryMainMenu();
                            }
                            else
                            {
                                UnPause();
                                GotoMainMenu();
                            }
                        }

                    }
                }

            }

            if (_pauseMenu.IsVisible)
            {
                _pauseMenu.Update(gameTime);
            }
            else if (_pauseMenu.NeedsReset)
            {
                _pauseMenu.Restart();
            }

            // Both splash stages end on the first update and give way to the main menu without a
            // fade.
            if (_currentStage == GameStage.ElsanixSplash || _currentStage == GameStage.FlouSplash)
            {
                _currentStage = GameStage.MainMenu;
                _currentGamepart = _mainMenu;


            }

            // The current part keeps running during fades but not while paused.
            if (_currentGamepart != null && !_isPaused)
            {
                _currentGamepart.Update(gameTime);
            }

            if (_transitionInOnGoing)
            {
                // Elapsed time is truncated to whole milliseconds. At about 33.3 ms per frame each
                // update adds 33, so the fade-in ends on the 13th update (429 ms) and the fade-out
                // on the 7th (231 ms).
                _transitionTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                _transitionalpha = Common.Easing.Linear.EaseNone(_transitionTime, 0, 1, InTransitionLength);

                // At the end of the fade-in, the old part gets End and the part passed to
                // GotoGamePart becomes current behind the dark overlay.
                if (_transitionTime >= InTransitionLength)
                {
                    _isPaused = false;
                    _currentGamepart.End(gameTime);
                    _currentGamepart = _nextGamePart;
                    _currentStage = _nextStage;
                    _transitionInOnGoing = false;
                    _transitionOutOnGoing = true;
                    _transitionTime = 0;
                }
            }
            else if (_transitionOutOnGoing)
            {
                _transitionTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

                // After the swap, the overlay alpha runs back from 1 toward 0.
                _transitionalpha = 1 - Common.Easing.Linear.EaseNone(_transitionTime, 0, 1, OutTransitionLength);

                if (_transitionTime >= OutTransitionLength)
                {
                    _isPaused = false;
                    _transitionOutOnGoing = false;
                    _transitionTime = 0;
                }
            }

            base.Update(gameTime);
        }

        public void GotoMainMenu()
        {
            IsStoryModeActive = false;
            GotoGamePart(GameStage.MainMenu, _mainMenu);
            SoundController.Current.PlayBackgroundMusic(_backgroundSE);
        }

        private void Pause()
        {
            // Pending gestures are discarded so a tap made before the pause cannot press a pause
            // menu button.
            while (TouchPanel.IsGestureAvailable)
            {
                TouchPanel.ReadGesture();
            }

        // The start menu and the story menu are never paused.
        if(_currentGamepart != null && !(_currentGamepart is Flou.MainMenu.StartMenu) && !(_currentGamepart is Menu))
        {
            _currentGamepart.Paused = true;
            _isPaused = true;
        }
        }

        private void UnPause()
        {
            _pauseMenu.Hide();
            _currentGamepart.Paused = false;
                _isPaused = false;
        }

        protected override void Draw(GameTime gameTime)
        {
            // Draws to the back buffer, cleared to black first.
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);

            if (_currentGamepart != null)
            {
                _currentGamepart.Draw(spriteBatch, gameTime);

                // The overlay is drawn after the part, so the fade covers the whole viewport; its
                // alpha comes from Update in both fade phases.
                if (_transitionInOnGoing || _transitionOutOnGoing)
                {
                    spriteBatch.Begin();
                    spriteBatch.Draw(_blackTexture, GraphicsDevice.Viewport.Bounds, new Color(0, 0, 0, _transitionalpha));
                    spriteBatch.End();
                }
            }

            // The pause menu goes on top of everything, including the fade overlay.
            if (_isPaused || _pauseMenu.IsVisible)
            {
                _pauseMenu.Draw(spriteBatch, gameTime);
            }



            base.Draw(gameTime);
        }

        /// <summary>
        /// Starts a fade to the given part. The new part's Begin runs immediately, while the old
        /// part stays current and is drawn until the fade-in ends. A null part skips Begin.
        /// </summary>
        public void GotoGamePart(GameStage stage, IGamepart part)
        {
            _transitionInOnGoing = true;

            if (part != null)
            {
                part.Begin(null);
            }

            _nextStage = stage;
            _nextGamePart = part;
        }

        public bool IsStoryModeActive { get; set; }
        public static bool IsNetworkAvailable { get; set; }

        public void GotoStoryMainMenu()
        {
            GotoGamePart(GameStage.StoryMenu, _storyMenu);
            // Set here and cleared by GotoMainMenu; the pause menu's quit button reads it to
            // choose its target.
            IsStoryModeActive = true;
            Flou.SoundController.Current.PlayBackgroundMusic(_backgroundSE);
        }

        public void GotoMainMenuAndShowLeaderboard(global::Mogade.SavedScore data, GameType gametype)
        {
            // The leaderboard request reaches the main menu before GotoMainMenu calls its Begin.
            _mainMenu.ShowLeaderboard(gametype);
            GotoMainMenu();
        }
    }
}
