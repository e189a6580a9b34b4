/*
 * A runner obstacle: a box the player must open before Flou reaches it. While a finger rests on
 * the box, an upward flick plays the opening animation, which halts on its open frame. When Flou
 * crosses the open box, checkKill lifts Flou over it and plays the rest of the animation; a box
 * that is still closed kills Flou on contact. reset returns the box to its closed first frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Common.Animation;
using Flou;
namespace FlouRunner
{
    class Box : Enemy
    {
        private Texture2D boxText;
        private Animation box;

        private SoundEffect openSE, fallSE;

        bool down = false;

        /// <summary>
        /// Fifteen 544 by 283 frames, laid out three per row on the sheet; frame 0 is the closed
        /// box.
        /// </summary>
        Rectangle[] boxRects =    {
				new Rectangle(0, 0, 544, 283 ),
						new Rectangle(547 , 0, 544,283  ),
						new Rectangle(1094 , 0,544,283  ),
						new Rectangle(0 , 285,544,283 ) ,
						new Rectangle(547 , 285, 544,283  ),
						new Rectangle(1094 , 285 ,544,283  ) ,
						new Rectangle(0 ,  570,544,283  ) ,
						new Rectangle(547 ,  570,544,283  ) ,
						new Rectangle(1094 , 570 , 544,283 ),
						new Rectangle(0 ,  855 ,544,283 ),
						new Rectangle(547 ,  855,544,283  ),
						new Rectangle(1094 ,  855,544,283 ) ,
						new Rectangle(0 ,  1140 , 544,283 ) ,
						new Rectangle(547 ,  1140,544,283  ),
						new Rectangle(1094 , 1140,544,283 )
        };

        public Box()
        { }

        /// <summary>
        /// Width of the animation's current frame on screen, not of the whole sheet.
        /// </summary>
        public override int Width { get { return box.CurrentScreenRectangle.Width; } }


        public override void reset()
        {
            box.CurrentFrame = 0;
            box.Stop();
            down = false;
        }

        public override void Initialize(GraphicsDevice graphicsDevice)
        {
            base.Initialize(graphicsDevice);
        }

        public override void LoadContent(ContentManager Content)
        {
            base.LoadContent(Content);
            boxText = Content.Load<Texture2D>("box-open-new");
            box = new Animation(boxText, boxRects.Length);
            box.FrameTime = 40;
            box.RectangleList = boxRects;
            box.LoopOptions = LoopOptions.LoopOnce;
            // The box always sits at this fixed height; only X is set by other code.
            Location.Y = 175;
            openSE = Content.Load<SoundEffect>("effects\\cabinet-door-close-2");
            fallSE = Content.Load<SoundEffect>("effects\\trap-door-1");
        }


        public override void update(GameTime gameTime, TouchCollection tc, List<GestureSample> samples)
        {
            box.Update(gameTime);
            for (int i = 0; i < tc.Count; i++)
            {
                TouchLocation tl = tc[i];
                // A touch counts when it falls within the box's horizontal extent, less 80 pixels
                // on each side. Height is not checked.
                if (tl.Position.X > Location.X + 80 && tl.Position.X < Location.X + box.CurrentRectangle.Width - 80)
                {
                    down = true;
                }
            }
            // down stays true across frames while any finger remains on screen, and clears once
            // every finger is lifted.
            down = down && tc.Count > 0;
            if (box.CurrentFrame == 0 && down)
            {
                for (int i = 0; i < samples.Count; i++)
                {
                    // Negative Delta.Y is an upward flick. Only a fast one, beyond 2000, opens the
                    // box, and only from frame 0.
                    if (samples[i].GestureType == GestureType.Flick && samples[i].Delta.Y < -2000)
                    {
                        box.Play();
                        SoundController.Current.PlayEffect(openSE);
                    }
                }
            }

            // Halts the opening on frame 6, the open state, until checkKill plays the remaining
            // frames.
            if (box.CurrentFrame == 6)
            {
                box.Stop();
            }
        }




        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            box.Location = Location;
            box.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Only a closed box can kill.
        /// </summary>
        public override bool canKill()
        {
            return box.CurrentFrame == 0;
        }

        public override bool checkKill(Flou flou)
        {
            bool ret = false;
            // The reference point is 30 pixels left of Flou's horizontal centre. distance is how
            // far that point has passed the box's left edge, and Flou's height and shadow follow
            // it over 200 pixels.
            if (Location.X < flou.flou.Location.X + flou.flou.CurrentRectangle.Width / 2 - 30 && box.CurrentFrame!=0)
            {
                float distance = Math.Abs(flou.flou.Location.X + flou.flou.CurrentRectangle.Width / 2 - 30 - Location.X);
                if (distance < 200)
                {
                    // Between 140 and 170, Flou holds at Y 40 with no shadow, the top of the arc.
                    if (distance > 140 && distance < 170)
                    {
                        flou.flou.Location.Y = 40;
                        flou.shadowScale = 0;
                    }
                    else if (distance >= 170)
                    {
                        // Crossing 170 while on frame 6 resumes the animation from frame 7 with
                        // the fall sound. Later calls find a different frame and skip this.
                        if (box.CurrentFrame == 6)
                        {
                            box.CurrentFrame = 7;
                            box.Play();
                            SoundController.Current.PlayEffect(fallSE);
                        }
                        // Linear descent back to Y 170. At distance 185, Y is 40 + 0.5 × 130 = 105
                        // and the shadow scale is 0.5.
                        flou.flou.Location.Y = 40 + ((distance - 170) / 30) * ((170 - 40));
                        flou.shadowScale = 1 - (1 - (distance - 170) / 30);
                    }
                    else
                    {
                        // Linear rise. At distance 70, Y is 170 - 0.5 × 130 = 105 and the shadow
                        // scale is 0.5.
                        flou.flou.Location.Y = 170 - (distance / 140) * (170 - 40);
                        flou.shadowScale = 1 - distance / 140;
                    }

                }
            }
            else if (flou.flou.Location.X > Location.X + 100 && flou.flou.Location.X < Location.X + boxText.Width && box.CurrentFrame == 0)
            {
                ret = true;
            }
            return ret;
        }
    }
}
