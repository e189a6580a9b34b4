/*
 * Shows a texture as a popup that pops in and shrinks away: Show and Hide only flip state, and
 * each Update advances a 300 ms easing of the scale that Draw applies around an origin.
 * Show(delay) holds the pop-in back until the delay has passed, and IsVisible reports whether
 * anything is being drawn, not whether Show was called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Common;
namespace Flou
{
    public class Lightbox
    {
        private readonly static TimeSpan ShowLength = TimeSpan.FromMilliseconds(300);

        public Texture2D Texture { get; set; }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Setting this switches Draw from the texture centre to the given origin.
        /// </summary>
        public Vector2 ScaleOrigin
        {
            get { return _scaleOrigin; }
            set
            {
                _scaleOrigin = value;
                _useUserOrigin = true;
            }
        }

        private Vector2 _scaleOrigin;

        private float _scale;
        private TimeSpan _elapsedShowTime;
        private TimeSpan _timeSinceShown;
        private bool _isVisible;
        private bool _shouldDraw;
        private bool _useUserOrigin;
        private TimeSpan _delay;

        /// <summary>
        /// While shown, the pop-in starts once _delay has passed and eases the scale over
        /// ShowLength with 0.2 and 0.8 as start and change. While hidden, the scale eases from 1
        /// down by 1 over ShowLength, and drawing stops when that ends.
        /// </summary>
        public void Update(GameTime gametime)
        {
            if (_isVisible)
            {
                _timeSinceShown += gametime.ElapsedGameTime;
                if (_timeSinceShown >= _delay)
                {
                    _shouldDraw = true;
                    if (_elapsedShowTime < ShowLength)
                    {
                        _elapsedShowTime += gametime.ElapsedGameTime;
                        if (_elapsedShowTime >= ShowLength)
                        {
                            _elapsedShowTime = ShowLength;
                        }
                        _scale = Common.Easing.Back.EaseOut((float) _elapsedShowTime.TotalMilliseconds, .2f, .8f,
                                              (float) ShowLength.TotalMilliseconds);
                    }
                }
            }
            else
            {
                if (_elapsedShowTime < ShowLength)
                {
                    _elapsedShowTime += gametime.ElapsedGameTime;
                    if (_elapsedShowTime >= ShowLength)
                    {
                        _elapsedShowTime = ShowLength;
                        _shouldDraw = false;
                    }
                    _scale = Common.Easing.Back.EaseIn((float)_elapsedShowTime.TotalMilliseconds, 1, -1, (float)ShowLength.TotalMilliseconds);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Draw(spriteBatch, gameTime, SpriteEffects.None);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, SpriteEffects spriteEffect)
        {
            Color color = Color.White;
            if (_shouldDraw)
            {
                if (_scale <= 1f)
                {
                    // The popup fades in step with the scale while the scale is at most 1;
                    // overshoot above 1 draws fully opaque.
                    color.A = (byte)(255 * _scale);
                }
                // The texture is drawn at Position + origin with that origin, so Position stays
                // the top-left of the unscaled texture and scaling happens around the origin.
                var origin = new Vector2(Texture.Width/2, Texture.Height/2);
                if (_useUserOrigin)
                    origin = ScaleOrigin;
                spriteBatch.Draw(Texture, Vector2.Add(Position, origin), null, color, 0, origin,
                                 _scale, spriteEffect, 0);
            }
        }

        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                _elapsedShowTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// The delay only applies if the lightbox is not already shown.
        /// </summary>
        public void Show(TimeSpan delay)
        {
            if (!_isVisible)
            {
                _timeSinceShown = TimeSpan.Zero;
                _delay = delay;
                Show();
            }
        }

        public void Hide()
        {
            // Clearing the delay lets the hide animation start at once; _shouldDraw stays true
            // until that animation ends.
            _delay = TimeSpan.Zero;
            _isVisible = false;
            _elapsedShowTime = TimeSpan.Zero;
        }

        public void HideImmediatly()
        {
            // Stops drawing at once, without the hide animation.
            _shouldDraw = false;
            _isVisible = false;
            _elapsedShowTime = TimeSpan.Zero;
        }

        public void Reset()
        {
            HideImmediatly();
            _delay = TimeSpan.Zero;
            // The ScaleOrigin setter turns the custom-origin flag on, so the flag is cleared
            // afterwards.
            ScaleOrigin = Vector2.Zero;
            _useUserOrigin = false;
            _timeSinceShown = TimeSpan.Zero;
        }

        public bool IsVisible
        {
            // True from the moment the pop-in starts drawing until the hide animation finishes,
            // and false during a Show delay.
            get { return _shouldDraw; }
        }
    }
}
