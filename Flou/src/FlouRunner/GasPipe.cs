/*
 * A runner obstacle: a pipe that leaks a smoke puff, which the player blocks by holding a finger
 * on it. reset picks one of two pipe textures, each with its own height and set of puff positions,
 * starts the looping puff animation at a random frame, and starts the looping leak sound. Each
 * update marks a puff held while a touch lies in a square around it. Held puffs are not drawn and
 * cannot kill, and once all are held the leak goes silent. checkKill kills Flou when an unheld
 * puff lies within Flou's horizontal span.
 */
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
    class GasPipe:Enemy
    {
        private Texture2D gasText1, gasText2, smokeTex;
        private int gasType;

        /// <summary>
        /// smokes, held and smokeLocations run in parallel: entry i of each belongs to the same
        /// puff, and update, draw and checkKill index them together.
        /// </summary>
        private List<Animation> smokes = new List<Animation>();
        private List<int> held = new List<int>();
        /// <summary>
        /// Offsets from the pipe's Location. The puff's screen position is rebuilt from them in
        /// update and draw, so the puff moves with the pipe.
        /// </summary>
        private List<Vector2> smokeLocations = new List<Vector2>(); // relative locations
        private List<int> blockTime = new List<int>();
        /// <summary>
        /// Puff offsets for the first pipe texture; smokePositions2 serves the second.
        /// </summary>
        private Vector2[] smokePositions1 = {
		new Vector2(119,21),
		new Vector2(74,209),
        new Vector2(251,210),
        new Vector2(238,19)
        };
        private Vector2[] smokePositions2 = {
		new Vector2(25,278),
		new Vector2(139,69),
        new Vector2(266,70)
        };

        Rectangle[] smokeRects = 
				{		new Rectangle(0,    0, 227 , 215),
						new Rectangle(229 ,    0, 229, 215 ),
						new Rectangle(460 ,    0, 231, 215 ),
						new Rectangle(693 ,    0,231 , 215) ,
						new Rectangle(926 ,    0, 231, 215),
						new Rectangle(1159 ,    0,231 , 215 ) ,
						new Rectangle(1392 ,    0, 231, 215 ) ,
						new Rectangle(1625 ,    0, 231 , 215) ,
						new Rectangle(1858 ,    0, 231 , 215),
						new Rectangle(0 ,    217, 231, 215 ),
						new Rectangle(233 ,    217,231 , 215 ),
						new Rectangle(466 ,    217, 231 , 215) ,
						new Rectangle(699 ,    217 ,231 , 215),
						new Rectangle(932 ,    217, 231 , 215 ) ,
						new Rectangle(1165 ,    217, 231 , 215),
						new Rectangle(1398 ,    217, 231 , 215),
						new Rectangle(1631 ,    217 ,231 , 215) ,
						new Rectangle(1864 ,    217, 231 , 215 ) ,
						new Rectangle(0 ,    434,231 , 215 ) ,
						new Rectangle(233 ,    434, 231 , 215) ,
						new Rectangle(466 ,    434, 231 , 215) ,
						new Rectangle(699 ,    434, 231, 215 ) ,
						new Rectangle(932 ,    434, 231 , 215 ) ,
						new Rectangle(1165 ,    434, 231 , 215 ) ,
						new Rectangle(1398,    434 ,231 , 215) ,
						new Rectangle(1631,    434, 231 , 215 ) ,
						new Rectangle(1864 ,    434 ,231 , 215 ) ,
						new Rectangle(0,    651, 231 , 215 ) ,
						new Rectangle(233,    651, 231 , 215) ,
						new Rectangle(466,    651 , 231, 215) ,
						new Rectangle(699,    651, 231 , 215) ,
						new Rectangle(932,    651, 231, 215 ) ,
						new Rectangle(1165,    651, 231 , 215 ) ,
						new Rectangle(1398,    651 ,231 , 215) ,
						new Rectangle(1631,    651, 231, 215 ) ,
						new Rectangle(0, 868, 231 , 215),
						new Rectangle(233, 868,231 , 215 ) ,
						new Rectangle(466, 868,  231, 216 ),
						new Rectangle(699 ,    868 ,233, 220 ),
						new Rectangle(934 ,    868, 233 , 220) ,
						new Rectangle(1169 ,    868, 233, 220 ) ,
						new Rectangle(1404 ,    868, 233, 220 ) ,
						new Rectangle(1639 ,    868 ,233 , 220) ,
						new Rectangle(1874 ,    868, 233 , 220 ) ,
						new Rectangle(0 ,    1090, 233 , 220) ,
						new Rectangle(235 ,    1090, 233, 220 ) ,
						new Rectangle(470 ,    1090,233 , 220 ) ,
						new Rectangle(705 ,    1090, 233, 220) ,
						new Rectangle(940 ,    1090 ,233 , 220) ,
						new Rectangle(1175,    1090, 233 , 220 ) ,
						new Rectangle(1410 ,    1090, 233 , 220 ) ,
						new Rectangle(1645 ,    1090 ,233, 220) ,
						new Rectangle(0 ,    1312,233 , 220 ) ,
						new Rectangle(235 ,    1312 ,233 , 220 ) ,
						new Rectangle(470 ,    1312 ,233 , 220)
						};

        private SoundEffect leakSE;
        private SoundEffectInstance leakSEInstance;

        public GasPipe() { }


        /// <summary>
        /// True only when no puff is held.
        /// </summary>
        public override bool canKill()
        {
            bool noneHeld = true;
            for (int i = 0; i < held.Count; i++)
                noneHeld = noneHeld && held[i] == 0;
            return noneHeld;
        }
        public override int Width
        {
            get
            {
                if (gasType == 0)
                    return gasText1.Width;
                else return gasText2.Width;
            }
        }
        public override void Initialize(GraphicsDevice graphicsDevice)
        {
            base.Initialize(graphicsDevice);
        }
        public override void LoadContent(ContentManager Content)
        {
            gasText1 = Content.Load<Texture2D>("pipe1");
            gasText2 = Content.Load<Texture2D>("pipe2");
            smokeTex = Content.Load<Texture2D>("smoke");
            leakSE = Content.Load<SoundEffect>("effects\\hair-spray-3");
            leakSEInstance = leakSE.CreateInstance();
            leakSEInstance.IsLooped = true;
        }

        /// <summary>
        /// rnd must be set and LoadContent must have run first, since this method reads rnd and
        /// leakSEInstance.
        /// </summary>
        public override void reset()
        {
            smokes.Clear();
            smokeLocations.Clear();
            blockTime.Clear();
            // gasType is 0 or 1 and selects the texture, the offset set and the height: 140 for
            // the first pipe, 20 for the second.
            gasType = rnd.Next() % 2;
            Location.Y = gasType == 0 ? 140 : 20;

            // A copy, so removing a used position leaves the arrays intact and no two puffs share
            // a position.
            List<Vector2> freePositions = new List<Vector2>(gasType == 0 ? smokePositions1 : smokePositions2);
            int amt = 1;
            for (int i = 0; i < amt; i++)
            {
                Animation a = new Animation(smokeTex, smokeRects.Length);
                a.RectangleList = smokeRects;
                a.FrameTime = 40;
                a.RowLength = 10;
                // A random start frame keeps puffs out of step, and the infinite loop never stops
                // them.
                a.CurrentFrame = rnd.Next() % smokeRects.Length;
                a.LoopOptions = LoopOptions.LoopInfinite;
                a.Play();
                a.TargetScale = 1f;
                a.Origin = new Vector2(110, 110);
                // Picks one remaining position at random; it is removed below.
                int ind = rnd.Next() % freePositions.Count;
                a.Location = freePositions[ind];
                smokeLocations.Add(a.Location);
                freePositions.RemoveAt(ind);
                blockTime.Add(rnd.Next() % 5 + 1);
                smokes.Add(a);
            }
            // held needs one entry per puff, because update and draw index it by puff. With amt at
            // 1 it gets a single entry.
            held.Clear();
            held.Add(0);
            if (amt == 2) held.Add(0);

            // Starts the leak only when sound effects are on and it isn't already playing.
            if (Configuration.Current.SoundEffectsOn && leakSEInstance.State != SoundState.Playing)
                leakSEInstance.Play();
        }

        /// <summary>
        /// The leak instance loops, so without this call it keeps playing.
        /// </summary>
        public override void returned()
        {
            if (leakSEInstance.State == SoundState.Playing)
                leakSEInstance.Stop();
        }

        public override void update(GameTime gameTime, TouchCollection tc, List<GestureSample> samples)
        {
            for (int i = 0; i < smokes.Count; i++)
            {
                smokes[i].Update(gameTime);
                Vector2 v = smokeLocations[i];
                smokes[i].Location = new Vector2(Location.X + v.X, v.Y + Location.Y);
                // held is rebuilt every frame, so a puff counts as blocked only while a finger is
                // actually on it.
                held[i] = 0;
            }
            bool allHeld = true;
            for (int i = 0; i < tc.Count; i++)
            {
                TouchLocation tl = tc[i];
                for (int j = 0; j < smokes.Count; j++)
                {
                    Animation s = smokes[j];
                    // A 200 by 200 square centred on the puff's Location; one touch can hold
                    // several puffs.
                    if (tl.Position.X > s.Location.X - 100 && tl.Position.X < s.Location.X + 100 && tl.Position.Y > s.Location.Y - 100 && tl.Position.Y < s.Location.Y + 100)
                    {
                        held[j] = 1;
                    }
                }
            }

            // Every puff must be held to silence the leak; a single free puff keeps it playing.
            for (int i = 0; i < held.Count; i++)
                allHeld = allHeld && held[i] == 1;

            // The sound follows the hold state each frame. When all puffs are held it stops;
            // otherwise it restarts once it has stopped, if effects are on.
            if (allHeld && leakSEInstance.State == SoundState.Playing)
                leakSEInstance.Stop();
            else if (!allHeld && Configuration.Current.SoundEffectsOn && leakSEInstance.State == SoundState.Stopped)
                leakSEInstance.Play();
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(gasType == 0 ? gasText1 : gasText2, Location, Color.White);
            for (int i = 0; i < smokes.Count; i++)
            {
                Vector2 v = smokeLocations[i];
                // Repositions again here, so puffs are placed from the pipe's current Location
                // even if it changed after update.
                smokes[i].Location = new Vector2(Location.X + v.X, v.Y + Location.Y);
                // Held puffs are hidden, which shows the leak as blocked.
                if (held[i] == 0)
                {
                    smokes[i].Draw(gameTime, spriteBatch);
                }
            }


        }

        public override bool checkKill(Flou flou)
        {
            for (int j = 0; j < smokes.Count; j++)
            {
                // A puff kills when its X lies between Flou's left edge plus 40 and right edge
                // minus 20. Flou at X 100 with width 200 gives 140 to 280. A held puff never
                // kills.
                if (flou.flou.Location.X + flou.flou.CurrentRectangle.Width - 20 > smokes[j].Location.X &&
                    flou.flou.Location.X + 40 < smokes[j].Location.X && held[j] == 0)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
