/*
 * Runs the start screen of Flou: it loads the menu art, plays looping sprite animations and turns
 * single-finger taps into actions such as entering story mode, starting one of three game modes
 * with a seed taken from the game clock, or toggling the settings and highscore panels.
 * LoadContent must run before Update or Draw, because both use the textures, rectangles and
 * animations it creates. Each Update first advances the animations, then tests a tap against the
 * button rectangles in a fixed priority order, and finally passes the tap to the two overlay
 * panels. The panels' IsVisible flags are shared state that gates the game-mode buttons in Update
 * and hides the matching icons in Draw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Common.Animation;

namespace Flou.MainMenu
{
    /// <summary>
    /// This class is the <see cref="Gamepart"/> that is responsible for the StartMenu of Flou
    /// It will:
    /// 
    /// - Show/Hide the configuration menu
    /// - Allow to enter the game
    /// - Show/Hide the Highscore menu
    /// </summary>
    public class StartMenu : Gamepart
    {
        #region Properties

        private static readonly Point FlouPosition = new Point(60, 50);

        private static readonly Vector2 SurvivalTextPosition = new Vector2(200, 270);

        private SpriteFont _menufont;

        private Texture2D _background;

        private Texture2D _flou;

        private Texture2D _asteroidButton;

        private Texture2D _runnerButton;

        private Texture2D _thirdModeButton;

        private Texture2D _settingsButton;

        private Texture2D _highscoreButton;

        private Texture2D _letsGoTex;

        private Animation _flouAnim;

        private Animation _letsGoAnim;

        /// <summary>
        /// Tap area for story mode, set in LoadContent to x 200..349 and y 190..439, since
        /// Rectangle.Contains excludes the right and bottom edges.
        /// </summary>
        private Rectangle _startButtonRectangle;

        private Rectangle _asteroidButtonRectangle;

        private Rectangle _runnerbuttonRectangle;

        private Rectangle _thirdModeButtonRectangle;

        private Rectangle _settingsButtonRectangle;

        private Rectangle _highscoreButtonRectangle;

        /// <summary>
        /// Source rectangles for the 19 frames of the "Lets go" strip, laid left to right in one
        /// row; the first six grow in size and the rest are mostly 100 by 64.
        /// </summary>
        private Rectangle[] letsGoRect = new Rectangle[] { 
                new Rectangle(0, 0,    22,  15),
                new Rectangle( 24, 0, 41, 27),
                 new Rectangle( 67, 0, 59, 38),
                  new Rectangle( 128, 0, 75, 48),
                   new Rectangle( 205, 0, 87, 56),
                    new Rectangle( 294, 0, 96, 61),
                     new Rectangle( 392, 0, 100, 64),
                    new Rectangle( 494, 0, 100, 64),
                     new Rectangle( 596, 0, 100, 64),
                     new Rectangle( 698, 0, 100, 64),
                     new Rectangle( 800, 0, 100, 64),
                     new Rectangle( 902, 0, 100, 64),
                     new Rectangle( 1004, 0, 100, 64),
                     new Rectangle( 1106, 0, 100, 64),
                     new Rectangle( 1208, 0, 100, 64),
                     new Rectangle( 1310, 0, 100, 64),
                     new Rectangle( 1412, 0, 100, 64),
                     new Rectangle( 1514, 0, 100, 64),
                     new Rectangle( 1616, 0, 80, 64),
            };

        /// <summary>
        /// Source rectangles for the 25 frames of the Flou sprite sheet: 294 by 368 cells in rows
        /// of six, spaced 296 across and 370 down, with one last frame on a fifth row.
        /// </summary>
        private Rectangle[] flouRects = new Rectangle[] { new Rectangle(0, 0, 294, 368),
    new Rectangle(296, 0, 294, 368),
    new Rectangle(592, 0, 294, 368),
    new Rectangle(888, 0, 294, 368),
    new Rectangle(1184, 0, 294, 368),
    new Rectangle(1480, 0, 294, 368),
    new Rectangle(0, 370, 294, 368),
    new Rectangle(296, 370, 294, 368),
    new Rectangle(592, 370, 294, 368),
    new Rectangle(888, 370, 294, 368),
    new Rectangle(1184, 370, 294, 368),
    new Rectangle(1480, 370, 294, 368),
    new Rectangle(0, 740, 294, 368),
    new Rectangle(296, 740, 294, 368),
    new Rectangle(592, 740, 294, 368),
    new Rectangle(888, 740, 294, 368),
    new Rectangle(1184, 740, 294, 368),
     new Rectangle(1480, 740, 294, 368),
     new Rectangle(0, 1110, 294, 368),
     new Rectangle(296, 1110, 294, 368),
     new Rectangle(592, 1110, 294, 368),
     new Rectangle(888, 1110, 294, 368),
     new Rectangle(1184, 1110, 294, 368),
    new Rectangle(1480, 1110, 294, 368),
    new Rectangle(0, 1480, 294, 368), };
        /// <summary>
        /// Set once the "Lets go" animation has been started so Update does not restart it every
        /// frame; nothing clears it, so it fires only once per instance.
        /// </summary>
        private bool played = false;

        private Vector2 _flowLocation, _smashLocation, _flouLocation, _letsGoLocation, _hsLocation, _settingLocation;

        private Animation _flow, _smash;

        /// <summary>
        /// Where the current touch went down; a release only counts as a tap when it lands near
        /// this point.
        /// </summary>
        private Vector2 _downPoint;

        private ConfigurationUI _configurationUi;

        private Highscore _highscore;

        #endregion

        /// <summary>
        /// Load the content of this part
        /// </summary>
        public override void LoadContent()
        {
            // All textures must load before the rectangles below, because several rectangles take
            // their size from the texture dimensions.
            _menufont = Content.Load<SpriteFont>("menufont");
            _background = Content.Load<Texture2D>("fllou-start");
            _flou = Content.Load<Texture2D>("start_flou");
            _asteroidButton = Content.Load<Texture2D>("icon-smash");
            _runnerButton = Content.Load<Texture2D>("icon-flou");
            _thirdModeButton = Content.Load<Texture2D>("icon-build");
            _highscoreButton = Content.Load<Texture2D>("highscorebutton");
            _settingsButton = Content.Load<Texture2D>("settingsButton");
            _letsGoTex = Content.Load<Texture2D>("start-letsGo");

            _startButtonRectangle = new Rectangle(200, 190, 150, 250);
            // Hit areas for the smash and runner icons are one animation frame wide: the sheet
            // width divided by 6 and 9, the same frame counts passed to their Animation
            // constructors.
            _asteroidButtonRectangle = new Rectangle(523, 0, _asteroidButton.Width / 6, _asteroidButton.Height);
            _runnerbuttonRectangle = new Rectangle(532, 170, _runnerButton.Width / 9, _runnerButton.Height);
            _settingsButtonRectangle = new Rectangle(0, 0, _settingsButton.Width + 30, _settingsButton.Height + 30);
            // The highscore hit area is 30 pixels wider and taller than its icon; with a
            // 64-pixel-wide icon it starts at x 716 while the icon is drawn at 726.
            _highscoreButtonRectangle = new Rectangle(780 - _highscoreButton.Width, 0, _highscoreButton.Width + 30,
                                                      _highscoreButton.Height + 30);
            _settingLocation = new Vector2(10, 10);
            _hsLocation = new Vector2(790 - _highscoreButton.Width, 10);
            _flouLocation = new Vector2(135, 140);
            _flowLocation = new Vector2(532, 170);
            _smashLocation = new Vector2(523, 00);
            _letsGoLocation = new Vector2(350, 240);
            _thirdModeButtonRectangle = new Rectangle(506,265, _thirdModeButton.Width, _thirdModeButton.Height);
            // Only the runner, smash and Flou animations are started here; the "Lets go" animation
            // stays idle until Update starts it.
            _flow = new Animation(_runnerButton, 9);
            _flow.FrameWidth = 194;
            _flow.FrameHeight = 192;
            _flow.RowLength = 10;
            _flow.FrameTime = 50;
            _flow.LoopOptions = LoopOptions.LoopInfinite;
            _flow.Play();
            _smash = new Animation(_asteroidButton, 6);
            _smash.FrameWidth = 277;
            _smash.FrameHeight = 240;
            _smash.RowLength = 6;
            _smash.LoopOptions = LoopOptions.LoopInfinite;
            _smash.FrameTime = 1000;
            _smash.Play();
            // The frame count comes from letsGoRect.Length, so adding or removing a rectangle
            // changes the animation length with no other edit.
            _letsGoAnim = new Animation(_letsGoTex, letsGoRect.Length);
            _letsGoAnim.RectangleList = letsGoRect;
            _letsGoAnim.Location = _letsGoLocation;
            _letsGoAnim.LoopOptions = LoopOptions.LoopOnce;
            _letsGoAnim.FrameTime = 50;
          _letsGoAnim.RowLength = letsGoRect.Length;
            _flouAnim = new Animation(_flou, flouRects.Length);
            _flouAnim.RectangleList = flouRects;
            _flouAnim.LoopOptions = LoopOptions.LoopInfinite;
            _flouAnim.Location = _flouLocation;
            _flouAnim.RowLength = 10;
            _flouAnim.FrameTime = 30;
            _flouAnim.Play();
            _flow.Location = _flowLocation;
            _smash.Location = _smashLocation;
            // Story mode is cleared on load and set again only when the start area is tapped in
            // Update.
            Game.IsStoryModeActive = false;

            // Both overlay panels load after the menu art and are kept for the life of this part;
            // Update and Draw call them every frame.
            _configurationUi = new ConfigurationUI();
            _configurationUi.LoadContent(Content);

            _highscore = new Highscore();
            _highscore.LoadContent(Content,Graphics.GraphicsDevice);
        }

        /// <summary>
        /// Show the leader of a given game mode
        /// </summary>
        /// <param name="gametype">game mode</param>
        public void ShowLeaderboard(GameType gametype)
        {
            // Opens the highscore panel filtered to one game mode, unlike the unfiltered Show used
            // by the highscore button.
            _highscore.Show(gametype);
        }

        /// <summary>
        /// called when this part comes to front
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Begin(GameTime gameTime)
        {
            // Runs each time the menu comes to the front, so the panel's score data is reset
            // before it can be shown again.
            _highscore.ResetScores();
        }

        /// <summary>
        /// called when this page is closed (game is started etc)
        /// </summary>
        /// <param name="gameTime"></param>
        public override void End(GameTime gameTime)
        {
        }

        /// <summary>
        /// Update the start menu
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {
            // update all our animations
            _flouAnim.Update(gameTime);
            // The "Lets go" animation is updated every frame even before it is started; Draw only
            // shows it once its frame index passes 0.
            _letsGoAnim.Update(gameTime);
            _smash.Update(gameTime);
            _flow.Update(gameTime);

            // After 2 seconds, play the "Lets go" animation
            if(gameTime.TotalGameTime.TotalSeconds > 2 && !played)
            {
                // TotalGameTime counts from the start of the game, not from when this menu
                // appeared, so on a later return to the menu the check passes at once but played
                // blocks a replay.
                played = true;
                _letsGoAnim.Play();
            }

            // check for any inputs
            var touches = TouchPanel.GetState();
            Point? touchPoint = null;
            // Only the first touch point is read; a second finger is ignored.
            if (touches.Count > 0 && touches[0].State == TouchLocationState.Pressed)
                _downPoint = touches[0].Position;
            // A release counts as a tap only within 60 pixels of its press point: a press at (210,
            // 200) released at (230, 215) moves 25 pixels and is a tap, so a drag does not trigger
            // buttons.
            if (touches.Count > 0 && touches[0].State == TouchLocationState.Released &&
                (touches[0].Position - _downPoint).Length() < 60f)
            {
                var touch = new Point((int)touches[0].Position.X, (int)touches[0].Position.Y);
                // touchPoint stays null unless a tap happened, which tells the panels below
                // whether to handle a tap this frame.
                touchPoint = touch;
                // start story mode
                if (_startButtonRectangle.Contains(touch) && !_configurationUi.IsVisible && !_highscore.IsVisible)
                {
                    // Branches are tested in order and only the first match runs; the mode buttons
                    // require both panels hidden, while the highscore and settings buttons work
                    // even with a panel open.
                    Game.IsStoryModeActive = true;
                    Game.GotoGamePart(GameStage.StoryMenu, FlouGame.Menu);
                }
                    // show the highscores
                else if (_highscoreButtonRectangle.Contains(touch) && FlouGame.IsNetworkAvailable)
                {
                    // Tapping the highscore button toggles its panel, and opening it first closes
                    // settings, so at most one panel is visible.
                    if (_highscore.IsVisible)
                    {
                        _highscore.Hide();
                    }
                    else
                    {
                        if (_configurationUi.IsVisible)
                        {
                            _configurationUi.Hide();
                        }
                        _highscore.Show();
                    }
                }
                    // start smash
                else if (_asteroidButtonRectangle.Contains(touch) && !_configurationUi.IsVisible && !_highscore.IsVisible)
                {
                    // The seed is the elapsed milliseconds modulo 500000; at 1,234,567 ms the seed
                    // is 234567. Survival mode, no level, level id -1 and no tutorial are set
                    // before switching so the game part starts in free play.
                    FlouGame.asteroidGame.RandomSeed = (int)gameTime.TotalGameTime.TotalMilliseconds % 500000;
                    FlouGame.asteroidGame.SurvivalMode = true;
                    FlouGame.asteroidGame.Level = null;
                    FlouGame.asteroidGame.LevelId = -1;

                    FlouGame.asteroidGame.Tutorial = false;
                    Game.GotoGamePart(GameStage.Asteroid, FlouGame.asteroidGame);
                }
                    // start runner
                else if (_runnerbuttonRectangle.Contains(touch) && !_configurationUi.IsVisible && !_highscore.IsVisible)
                {
                    // The runner gets a seed from the same clock formula, with no level and no
                    // tutorial, before the switch.
                    FlouGame.runnerGame.RandomSeed = (int)gameTime.TotalGameTime.TotalMilliseconds % 500000;
                    FlouGame.runnerGame.Level = null;

                    FlouGame.runnerGame.Tutorial = false;
                    Game.GotoGamePart(GameStage.Runner, FlouGame.runnerGame);
                }
                  // start buildmode
                else if (_thirdModeButtonRectangle.Contains(touch) && !_configurationUi.IsVisible && !_highscore.IsVisible)
                {
                    FlouGame.buildGame.Level = null;
                    // Build mode is prepared the same way: no level, a clock-based seed and no
                    // tutorial.
                    FlouGame.buildGame.RandomSeed = (int)gameTime.TotalGameTime.TotalMilliseconds % 500000;

                    FlouGame.buildGame.Tutorial = false;
                    Game.GotoGamePart(GameStage.Thirdmode, FlouGame.buildGame);
                }
                    // start configuration ui or hide it
                else if (_settingsButtonRectangle.Contains(touch))
                {
                    // Settings toggle the same way as highscores: opening the settings panel first
                    // closes the highscore panel.
                    if (_configurationUi.IsVisible)
                    {
                        _configurationUi.Hide();
                    }
                    else
                    {
                        if (_highscore.IsVisible)
                        {
                            _highscore.Hide();
                        }

                        _configurationUi.Show();
                    }
                }
                    // if highscore is visible check the input and hide (not if on right side)
                else if (_highscore.IsVisible)
                {
                    // A tap that reached this branch missed every enabled button; only taps left
                    // of x 400 close the highscore panel. A tap on the runner icon at x 532 falls
                    // through here because the mode buttons are disabled, and the panel stays
                    // open.
                    if (touch.X < 400)
                    {
                        _highscore.Hide();
                    }
                }
                // if configurationUi is visible check the input and hide (not if on left side)
                else if (_configurationUi.IsVisible)
                {
                    // Only taps right of x 400 close settings; a tap at exactly x 400 closes
                    // neither panel.
                    if (touch.X > 400)
                    {
                        _configurationUi.Hide();
                    }
                }
            }

            // The settings panel gets only the tap, which is null on frames without one.
            _configurationUi.Update(gameTime, touchPoint);
            Vector2? touchPosition = null;

            // is there currently a touch
            if (touches.Count > 0)
                touchPosition = touches[0].Position;
            // The highscore panel also gets the raw position of any current touch, including
            // presses and moves that are not taps.
            _highscore.Update(gameTime, touchPoint, touchPosition);
        }

        /// <summary>
        /// Called when a part is drawn
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="gameTime"></param>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Draw order sets layering: background, animations and build icon first, then the
            // overlay panels, then the settings and highscore icons on top.
            spriteBatch.Begin();
            
            // draw all the textures
            spriteBatch.Draw(_background, Vector2.Zero, Color.White);
            _flouAnim.Draw(gameTime, spriteBatch);
            _smash.Draw(gameTime, spriteBatch);
            _flow.Draw(gameTime, spriteBatch);
            // Frame 0 is skipped, so the "Lets go" art stays hidden until the animation has been
            // started and has moved past its first frame.
            if(_letsGoAnim.CurrentFrame > 0)
                _letsGoAnim.Draw(gameTime, spriteBatch);
          
            // The build icon is drawn stretched into its hit rectangle, which LoadContent sized to
            // the full texture.
            spriteBatch.Draw(_thirdModeButton,_thirdModeButtonRectangle, Color.White);



            // Each panel draws itself; both are called every frame and left to handle their own
            // visibility.
            _configurationUi.Draw(spriteBatch, gameTime);
            _highscore.Draw(spriteBatch, gameTime);

            // draw highscore and settingbutton
            if(!_configurationUi.IsVisible)
            spriteBatch.Draw(_settingsButton, _settingLocation, Color.White);
            // The highscore icon follows the same network condition as its tap branch in Update,
            // so it is hidden whenever tapping it would do nothing.
            if(FlouGame.IsNetworkAvailable && !_highscore.IsVisible)
                {
                spriteBatch.Draw(_highscoreButton, _hsLocation, Color.White);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Called when the part is restarted 
        /// </summary>
        public override void Restart()
        {
        }
    }
}
