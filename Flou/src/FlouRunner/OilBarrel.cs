/*
 * Models a barrel enemy that takes a random 2 to 4 taps to destroy. Taps inside the barrel texture
 * lower its health, tint it and start a small explosion from a pool of eight reusable animations.
 * At zero health a larger one-shot animation plays, and isDead reports true once that animation
 * reaches its last frame. reset returns all running explosions to the pool and rolls new health;
 * it needs LoadContent to have run first because it touches boom. checkKill reports a hit on Flou
 * while the barrel still has health.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Common.Animation;
using Flou;

namespace FlouRunner
{
    class OilBarrel : Enemy
    {
        Texture2D oilText;
        /// <summary>
        /// explosions holds the running animations and explosionQueu holds the idle ones; an
        /// animation sits in exactly one of the two lists at a time.
        /// </summary>
        List<Animation> explosions = new List<Animation>();
        List<Animation> explosionQueu = new List<Animation>();
        Color _color = Color.White;
        int health;
        Animation boom;
        int maxHealth;



        public override void reset()
        {
            while (explosions.Count > 0)
            {
                explosionQueu.Add(explosions[0]);
                explosions.RemoveAt(0);
            }

            boom.CurrentFrame = 0;
            boom.Stop();
            // Next() is non-negative, so the remainder is 0 to 2 and health lands between 2 and 4.
            health = rnd.Next() % 3 + 2;
            maxHealth = health;
            _color = Color.White;
        }

        /// <summary>
        /// Eight 114 by 111 frames in one row, stepping 116 pixels across.
        /// </summary>
        Rectangle[] explosionRects = new Rectangle[]{
            new Rectangle(0,0, 114,111),
            new Rectangle(116,0, 114,111),

            new Rectangle(232,0, 114,111),

            new Rectangle(348,0, 114,111),

            new Rectangle(464,0, 114,111),

            new Rectangle(580,0, 114,111),

            new Rectangle(696,0, 114,111),

            new Rectangle(812,0, 114,111),

        };

        /// <summary>
        /// Twenty 246 by 238 frames in rows of eight, stepping 248 across and 240 down; the third
        /// row holds four.
        /// </summary>
        Rectangle[] boomRect = new Rectangle[]{
            new Rectangle(0,0,    246,  238),
            new Rectangle(248,0, 246,  238),
            new Rectangle(496,0, 246,  238),
            new Rectangle(744,0, 246,  238),
            new Rectangle(992,0, 246,  238),
            new Rectangle(1240,0,246, 238),
            new Rectangle(1488,0, 246,  238),
            new Rectangle(1736,0, 246,  238),
            new Rectangle(0,240, 246, 238),
            new Rectangle(248,240, 246,  238),
            new Rectangle(496,240, 246, 238),
            new Rectangle(744,240, 246, 238),
            new Rectangle(992,240, 246,  238),
            new Rectangle(1240,240,246,  238),
            new Rectangle(1488,240,246, 238),
            new Rectangle(1736,240,246,238),
            new Rectangle(0,480, 246,  238),
            new Rectangle(248,480, 246,  238),
            new Rectangle(496,480, 246,  238),
            new Rectangle(744,480, 246,  238)

        };

        
        public override int Width
        {
            get
            {
                return oilText.Width;
            }
        }

        public override bool canKill()
        {
            return health > 0;
        }

        SoundEffect blowSE;
        SoundEffect tapSE;

        public override void LoadContent(ContentManager Content)
        {
            oilText = Content.Load<Texture2D>("barrel");
            Location.Y = 260;

            boom = new Animation(Content.Load<Texture2D>("pilvirajahdys"), boomRect.Length);
            boom.RectangleList = boomRect;
            boom.RowLength = boomRect.Length;
            boom.LoopOptions = LoopOptions.LoopOnce;
            boom.Location = new Vector2();

            blowSE = Content.Load<SoundEffect>("effects\\toaster-up-1");
            tapSE = Content.Load<SoundEffect>("effects\\mechanical-clonk-1");
            Texture2D explosionTex = Content.Load<Texture2D>("explosion-small");
            for (int i = 0; i < 8; i++)
            {
                Animation anim = new Animation(explosionTex, explosionRects.Length);
                explosionQueu.Add(anim);
                anim.CurrentFrame = 0;
                anim.RowLength = explosionRects.Length;
                anim.LoopOptions = LoopOptions.LoopOnce;
                anim.FrameTime = 40;
                anim.RectangleList = explosionRects;

            }
        }

        public override void update(GameTime gameTime, TouchCollection tc, List<GestureSample> samples)
        {

            // The large explosion is re-anchored 50 pixels up and left of the barrel position on
            // every update.
            boom.Location.X = Location.X - 50;
            boom.Location.Y = Location.Y - 50;


            if (!(health > 0))
            {

                // Sound and playback start while the animation is still on frame 0; after that it
                // only advances.
                if (boom.CurrentFrame == 0)
                {
                    SoundController.Current.PlayEffect(blowSE);
                    boom.Play();
                }
                boom.Update(gameTime);

            }
            for (int i = 0; i < samples.Count; i++)
            {
                GestureSample sample = samples[i];
                // The bounds against the barrel texture size are strict, so a tap exactly on an
                // edge misses. Every tap in this update's samples counts, so two taps in one frame
                // take two health.
                if (sample.GestureType == GestureType.Tap && sample.Position.X > Location.X && sample.Position.X < Location.X + oilText.Width
                     && sample.Position.Y < Location.Y + oilText.Height && sample.Position.Y > Location.Y)
                {

                    if (health > 0)
                    {
                        health--;
                        // Green and blue drop by 20 for each hit taken, so after 2 hits both are
                        // 215 and the barrel shifts toward red.
                        _color.G = (byte)(255 - (maxHealth - health) * 20);
                        _color.B = _color.G;

                        SoundController.Current.PlayEffect(tapSE);
                        // When all eight animations are busy, the hit still counts but shows no
                        // small explosion.
                        if (explosionQueu.Count > 0)
                        {

                            Animation anim = explosionQueu[0];
                            anim.Location = sample.Position;
                            // Centres the animation's current frame on the tap point.
                            anim.Location.X -= anim.CurrentRectangle.Width / 2;
                            anim.Location.Y -= anim.CurrentRectangle.Height / 2;

                            anim.CurrentFrame = 0;
                            anim.Play();
                            explosionQueu.RemoveAt(0);
                            explosions.Add(anim);
                        }
                    }
                }
            }


            for (int i = 0; i < explosions.Count; i++)
            {
                explosions[i].Update(gameTime);
                // An animation returns to the pool once it shows its last frame; stepping i back
                // avoids skipping the next one.
                if (explosions[i].CurrentFrame == explosionRects.Length - 1)
                {

                    explosionQueu.Add(explosions[i]);
                    explosions.RemoveAt(i);
                    i--;

                }
            }


        }

        public override bool isDead()
        {
            // The barrel is dead only after its health is gone and the large animation reaches
            // frame 19, its last.
            if (health <= 0 && boom.CurrentFrame == boomRect.Length - 1) return true;

            return false;
        }

        public override bool checkKill(Flou flou)
        {
            // The barrel hits Flou once flou.flou's X plus 100 passes the barrel's X, and never
            // after the barrel is destroyed.
            if (flou.flou.Location.X + 100 > Location.X && health > 0)
            {
                return true;
            }
            return false;
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {


            // The barrel image stays for boom frames 0 to 4, then disappears while the rest of the
            // explosion plays.
            if (health > 0 || boom.CurrentFrame < 5)
                spriteBatch.Draw(oilText, Location, _color);
            if (health == 0)
                boom.Draw(gameTime, spriteBatch);
            for (int i = 0; i < explosions.Count; i++)
            {
                explosions[i].Draw(gameTime, spriteBatch);
            }
        }




    }
}
