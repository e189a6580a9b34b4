/*
 * Runs a settings panel that slides in from the left edge and, while shown, turns taps into
 * changes on the shared configuration, a progress wipe or a browser launch. Show and Hide only set
 * the target state and start the slide. Update must run every frame to advance the slide and
 * handle taps, and Draw then renders the panel at its current offset. Button art follows the
 * current settings, so a toggle made in Update appears on the next Draw.
 */
using System;
using Common.Easing;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Windows;
using Point = Microsoft.Xna.Framework.Point;

namespace Flou.MainMenu
{
    public class ConfigurationUI
    {
        /// <summary>
        /// Hit areas are in screen space and are not shifted by _position, so they match the drawn
        /// buttons only once the panel rests at X = 0. They are still tested during the slide-in.
        /// </summary>
        private static readonly Rectangle MuteButtonRectangle = new Rectangle(46, 152, 210, 40);
        private static readonly Rectangle SoundButtonRectangle = new Rectangle(46, 208, 210, 40);
        private static readonly Rectangle LeftieButtonRectangle = new Rectangle(46, 263, 210, 40);
        private static readonly Rectangle ClearDataButtonRectangle = new Rectangle(46, 318, 210, 40);
        private static readonly Rectangle LikeUsOnFacebookRectangle = new Rectangle(0, 400, 400, 60);

        /// <summary>
        /// These offsets are added to _position so the buttons travel with the background. At X = 0
        /// they sit on the top-left corners of the hit rectangles above.
        /// </summary>
        private static readonly Vector2 MuteButtonPosition = new Vector2(46, 152);
        private static readonly Vector2 SoundButtonPosition = new Vector2(46, 208);
        private static readonly Vector2 LeftiButtonPosition = new Vector2(46, 263);
        private static readonly Vector2 ClearDataButtonPosition = new Vector2(46, 318);
        private static readonly Vector2 FbPosition = new Vector2(36, 400);
        private const int ShowMoveTime = 400;

        private const string ElsanixFacebookUrl = "http://www.facebook.com/samplestudio";

        /// <summary>
        /// Milliseconds since the current slide began. It only grows while _ismoving is true and is
        /// zeroed on any Update where it is false.
        /// </summary>
        private double _movementTime;
        /// <summary>
        /// X = -410 is fully hidden off the left edge and X = 0 is fully shown.
        /// </summary>
        private Vector2 _position = new Vector2(-410, 0);

        private Texture2D _background;
        private Texture2D _mutebutton;
        private Texture2D _musicOnButton;
        private Texture2D _fxOnTex;
        private Texture2D _fxOffTex;
        private Texture2D _rightieButton;
        private Texture2D _leftieButton;
        private Texture2D _cleardataButton;
        private Texture2D _fbButton;
        private bool _ismoving;

        public bool IsVisible { get; set; }

        public void LoadContent(ContentManager content)
        {
            _background = content.Load<Texture2D>("Configuration\\Configbg");
            _mutebutton = content.Load<Texture2D>("Configuration\\music-off");
            _musicOnButton = content.Load<Texture2D>("Configuration\\music-on");
            _fxOffTex = content.Load<Texture2D>("Configuration\\sound-off");
            _fxOnTex = content.Load<Texture2D>("Configuration\\sound-on");
            _fbButton = content.Load<Texture2D>("Configuration\\likefb");
            _rightieButton = content.Load<Texture2D>("Configuration\\rightie");
            _leftieButton = content.Load<Texture2D>("Configuration\\leftie");
            _cleardataButton = content.Load<Texture2D>("Configuration\\cleardata");
        }

        public void Update(GameTime gameTime, Point? tapPosition)
        {
            // Time is added before the position is computed, so the first moving frame already
            // uses one frame's worth of elapsed time.
            if (_ismoving)
                _movementTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            else
            {
                _movementTime = 0;
            }

            if (IsVisible)
            {
                // Slide-in runs from -400 toward 0 along a quartic ease-in curve. Math.Min keeps X
                // from passing 0, and the frame that finds X at 0 ends the movement.
                if (_position.X < 0)
                    _position.X = Math.Min(0, -400 + Quartic.EaseIn((float)_movementTime, 0, 400, ShowMoveTime));
                else
                    _ismoving = false;

                if (tapPosition.HasValue)
                {
                    var tap = tapPosition.Value;

                    // The else-if chain applies at most one action per tap. The rectangles do not
                    // overlap vertically, so a tap lands in at most one of them.
                    if (LeftieButtonRectangle.Contains(tap))
                    {
                        Configuration.Current.IsLeftieModeSelected = !Configuration.Current.IsLeftieModeSelected;
                    }
                    else if (MuteButtonRectangle.Contains(tap))
                    {
                        Configuration.Current.IsMusicMuted = !Configuration.Current.IsMusicMuted;
                    }
                    else if (SoundButtonRectangle.Contains(tap))
                    {
                        Configuration.Current.SoundEffectsOn = !Configuration.Current.SoundEffectsOn;
                    }
                    else if (ClearDataButtonRectangle.Contains(tap))
                    {
                        // MessageBox.Show blocks until the player answers. Only OK clears the
                        // data, and the menu is rebuilt afterwards so it reflects the wiped
                        // progress.
                        if (MessageBox.Show("Are you sure you want to clear your progress and configuration data?", "Clear progress", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            Playerdata.Current.ClearData();
                            FlouGame.Menu.BuildMenu();
                        }
                    }
                    else if (LikeUsOnFacebookRectangle.Contains(tap))
                    {
                        var browserTask = new WebBrowserTask { Uri = new Uri(ElsanixFacebookUrl, UriKind.Absolute) };
                        browserTask.Show();
                    }
                }
            }
            else
            {
                // Slide-out moves X from 0 toward -410 with a quartic ease-out. The time is held at
                // ShowMoveTime, so X ends at -410 and the next Update stops the movement. Taps are
                // ignored while hidden.
                if (_position.X > -410)
                    _position.X = -Quartic.EaseOut((float)Math.Min(_movementTime, ShowMoveTime), 0, 410, ShowMoveTime);
                else
                    _ismoving = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The background is drawn first so the buttons render on top of it.
            spriteBatch.Draw(_background, _position, Color.White);

            if (Configuration.Current.IsLeftieModeSelected)
            {
                spriteBatch.Draw(_leftieButton, _position + LeftiButtonPosition, Color.White);
            }
            else
            {
                spriteBatch.Draw(_rightieButton, _position + LeftiButtonPosition, Color.White);
            }

            if (Configuration.Current.IsMusicMuted)
            {
                spriteBatch.Draw(_mutebutton, _position + MuteButtonPosition, Color.White);
            }
            else
            {
                spriteBatch.Draw(_musicOnButton, _position + MuteButtonPosition, Color.White);
            }

            if (Configuration.Current.SoundEffectsOn)
            {
                spriteBatch.Draw(_fxOnTex, _position + SoundButtonPosition, Color.White);
            }
            else
            {
                spriteBatch.Draw(_fxOffTex, _position + SoundButtonPosition, Color.White);
            }
            spriteBatch.Draw(_fbButton, FbPosition + _position, Color.White);
            spriteBatch.Draw(_cleardataButton, _position + ClearDataButtonPosition, Color.White);
        }

        /// <summary>
        /// Show does not reset _movementTime. If a hide is still running, the slide-in continues
        /// from the time already accumulated.
        /// </summary>
        public void Show()
        {
            IsVisible = true;
            _ismoving = true;
        }

        public void Hide()
        {
            IsVisible = false;
            _ismoving = true;
        }
    }
}
