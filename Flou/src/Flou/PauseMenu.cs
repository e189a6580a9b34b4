/*
 * Shows a pause overlay as a Gamepart. The first Update after construction or Restart shows the
 * Lightbox and raises NeedsReset. Restart clears that flag, resets the Lightbox and arms the
 * first-update step again. The class also exposes three fixed screen rectangles for the continue,
 * reset and quit buttons, but it does no hit testing of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Common;


namespace Flou
{
    public class PauseMenu : Gamepart
    {

        private Lightbox _pauseScreen;

        private Rectangle _continueButtonRectangle = new Rectangle(175, 155, 185, 70);
        private Rectangle _resetButtonRectangle = new Rectangle(175, 225, 270, 60);
        private Rectangle _quitButtonRectangle = new Rectangle(175, 285, 140, 75);

        /// <summary>
        /// Keeps Show from being called on every frame; only Restart clears it.
        /// </summary>
        private bool _firstTimeInUpdateDone = false;

        public override void LoadContent()
        {
            _pauseScreen = new Lightbox();
            _pauseScreen.Texture = Content.Load<Texture2D>("pauseScreenBg");
        }

        public override void Begin(GameTime gameTime)
        {

        }

        public override void End(GameTime gameTime)
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (!_firstTimeInUpdateDone)
            {
                NeedsReset = true;
                _pauseScreen.Show();
                _firstTimeInUpdateDone = true;
            }
            _pauseScreen.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Opens its own SpriteBatch pass, so Draw must not be called while another Begin on
            // the same batch is still open.
            spriteBatch.Begin();
            _pauseScreen.Draw(spriteBatch, gameTime);
            spriteBatch.End();
        }

        public override void Restart()
        {
            this.NeedsReset = false;
            _pauseScreen.Reset();
            _firstTimeInUpdateDone = false;
        }


        public void Hide()
        {
            _pauseScreen.Hide();
           
        }

        public Boolean IsVisible
        {
            get { return _pauseScreen.IsVisible; }
        }

        public bool NeedsReset { get; set; }


        /// <summary>
        /// Rectangle is a struct, so these getters hand out copies and the stored bounds cannot be
        /// changed from outside.
        /// </summary>
        public Rectangle ContinueButtonRectangle
        {
            get { return _continueButtonRectangle; }

        }

        public Rectangle QuitButtonRectangle
        {
            get { return _quitButtonRectangle; }
        }

        public Rectangle ResetButtonRectangle
        {

            get { return _resetButtonRectangle; }
        }
    }
}
