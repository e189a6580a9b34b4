/*
 * Shows a full-screen background image, loaded as "resetbg" into a Lightbox, and exposes two fixed
 * button rectangles that callers can hit-test for restart and quit. The first Update after
 * construction or after Restart shows the lightbox and discards any touch gestures already queued.
 * Later Updates only advance the lightbox. Restart clears that once-only flag and resets the
 * lightbox, so the next showing repeats the setup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Flou
{
    public class ResetScreen : Gamepart
    {
        protected Lightbox ResetScreenBg;
        /// <summary>
        /// Screen-pixel areas: restart covers x 175–435 and y 150–225, and quit covers x 175–285
        /// and y 230–305. This class never tests touches against them; callers read them through
        /// the properties at the end.
        /// </summary>
        protected Rectangle _restartButtonRectangle = new Rectangle(175, 150, 260, 75);
        protected Rectangle _quitButtonRectangle = new Rectangle(175, 230, 110, 75);

        protected TimeSpan _start;
        /// <summary>
        /// Guards the once-per-showing setup in Update. It is cleared only by Restart.
        /// </summary>
        protected bool _firstTimeInUpdateDone = false;

        #region Load Content
        public override void LoadContent()
        {
            ResetScreenBg = new Lightbox()
            {
                Texture = Content.Load<Texture2D>("resetbg")
            };
        }
        #endregion

        #region Begin and End state
        public override void Begin(GameTime gameTime)
        {
            _start = gameTime.TotalGameTime;
        }

        public override void End(GameTime gameTime)
        {
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // Setup is deferred to the first Update rather than Begin, so it runs again whenever
            // Restart has cleared the flag.
            if (!_firstTimeInUpdateDone)
            {
                ResetScreenBg.Show();
                _firstTimeInUpdateDone = true;

                // Flush the gesture queue from previous state transitions.
                while (TouchPanel.IsGestureAvailable)
                {
                    TouchPanel.ReadGesture();
                }
            }

            ResetScreenBg.Update(gameTime);
        }

        /// <summary>
        /// The position argument is ignored; this overload behaves exactly like Update(gameTime).
        /// </summary>
        public virtual void Update(GameTime gameTime, Vector2 position)
        {
            Update(gameTime);
        }
        #endregion

        #region Draw
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The lightbox draws into this batch, so its Draw call must sit between Begin and End.
            spriteBatch.Begin();
            ResetScreenBg.Draw(spriteBatch, gameTime);

            spriteBatch.End();
        }
        #endregion

        #region Restart
        public override void Restart()
        {
            // With the flag cleared, the next Update shows the lightbox again and drains stale
            // gestures again.
            _firstTimeInUpdateDone = false;
            ResetScreenBg.Reset();
        }
        #endregion


        public Rectangle RestartButtonRectangle
        {
            get { return _restartButtonRectangle; }
        }

        public Rectangle QuitButtonRectangle
        {
            get { return _quitButtonRectangle; }
        }
    }
}
