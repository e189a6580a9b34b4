/*
 * Runs a Slider-based game part. Begin and Restart scramble the Slider with the inherited
 * RandomSeed. Each Update passes at most one tap position to the Slider and copies its complete
 * flag into Finished. Once finished, the game goes to the story main menu when a Level is set and
 * to the main menu otherwise. A looping sprite animation plays alongside and is drawn above the
 * slider.
 */
using System;
using System.Linq;
using Common.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Flou.Slider
{
    public class SliderGame:Gamepart
    {
        Slider slider;
        Animation flou;

        public override void Begin(GameTime gameTime)
        {
            // Only taps are reported while this part runs, so no other gesture types reach the
            // queue read in Update.
            TouchPanel.EnabledGestures = GestureType.Tap;
            slider.scramble(RandomSeed);
        }

        public override void End(GameTime gameTime)
        {
        }

        public override void LoadContent()
        {
            slider = new Slider();
            slider.LoadContent(Content, Graphics.GraphicsDevice);
            // The frame count comes from flouRects, which is set by its field initializer before
            // LoadContent runs.
            flou = new Animation(Content.Load<Texture2D>("start_flou"), flouRects.Length);
            flou.FrameTime = 40;
            flou.Location = new Vector2(10, 200);
            flou.Rotation = 0.6f;
            flou.LoopOptions = LoopOptions.ForwardAndBackward;
            flou.RectangleList = flouRects;
            flou.Play();
        }

        public override void Restart()
        {
            slider.scramble(RandomSeed);
        }

        public override void Update(GameTime gameTime)
        {
            flou.Update(gameTime);


            //get the tap touch gesture position from the screen.
            Nullable<Vector2> gestureLocation;
            gestureLocation = null;
            // Every queued gesture is read so none carries over into the next frame. If several
            // taps arrive, only the last position is kept, and null means there was no tap.
            while (TouchPanel.IsGestureAvailable)
            {

                GestureSample gesture = TouchPanel.ReadGesture();

                if (gesture.GestureType == GestureType.Tap)
                {
                    gestureLocation = gesture.Position;

                }
            }

            slider.Update(gameTime,gestureLocation);

            Finished = slider.complete;

            // Finished is checked on every Update, so the menu switch happens on the first frame
            // in which slider.complete is true.
            if (Finished && Level.HasValue)
            {

                Game.GotoStoryMainMenu();

            }
            else if (Finished)
            {
                Game.GotoMainMenu();
            }




        }

        /// <summary>
        /// The 25 frames are 294 by 368 pixels, taken from a sheet in rows of six that step 296
        /// across and 370 down, which leaves a 2-pixel gap; the last row holds a single frame.
        /// </summary>
        Rectangle[] flouRects = new []{

            new Rectangle(0,0, 294,368),
            new Rectangle(296,0, 294,368),
            new Rectangle(592,0, 294,368),
            new Rectangle(888,0, 294,368),
            new Rectangle(1184,0, 294,368),
            new Rectangle(1480,0, 294,368),

                  new Rectangle(0, 370, 294,368),
            new Rectangle(296, 370, 294,368),
            new Rectangle(592, 370, 294,368),
            new Rectangle(888, 370, 294,368),
            new Rectangle(1184, 370, 294,368),
            new Rectangle(1480, 370, 294,368),

                  new Rectangle(0, 740, 294,368),
            new Rectangle(296, 740, 294,368),
            new Rectangle(592, 740, 294,368),
            new Rectangle(888, 740, 294,368),
            new Rectangle(1184, 740, 294,368),
            new Rectangle(1480, 740, 294,368),
                  new Rectangle(0, 1110, 294,368),
            new Rectangle(296, 1110, 294,368),
            new Rectangle(592, 1110, 294,368),
            new Rectangle(888, 1110, 294,368),
            new Rectangle(1184, 1110, 294,368),
            new Rectangle(1480, 1110, 294,368),
                  new Rectangle(0, 1480, 294,368)

        };

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            slider.Draw(spriteBatch, gameTime);
            flou.Draw(gameTime, spriteBatch);
            spriteBatch.End();

        }


    }
}
