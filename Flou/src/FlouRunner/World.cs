/*
 * Scrolls a layered city backdrop driven by a single world position. The ground moves at full
 * speed, buildings at a quarter of it, clouds at a sixth, and grass at full speed. Each sprite
 * keeps its base X in a parallel int list, and update subtracts the scaled position from that
 * every frame. Grass and clouds that leave the left edge are re-randomized ahead of the view.
 * Buildings are instead reshuffled and relaid as a whole row once the view passes the last one.
 * Initialize must run before LoadContent, because LoadContent uses the viewport size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using Common.Animation;

namespace FlouRunner
{
    class World
    {
        Texture2D skyline;

        Texture2D groundBegin;
        Texture2D groundLoop;
        Texture2D buildingTex;
        Texture2D grassTex;

        Texture2D cloudTex;

        Rectangle sourceRectBegin;
        Rectangle sourceRectLoop;
        Rectangle sourceRectSkyline;
        Rectangle viewPort;

        /// <summary>
        /// buildingPositions[i] holds the unscrolled X of buildings[i], and the two lists must stay
        /// the same length and order. The grass and cloud lists pair up the same way.
        /// </summary>
        List<Animation> buildings;
        List<int> buildingPositions;

        List<Animation> grass;
        List<int> grassPositions;

        List<Animation> clouds;
        List<int> cloudPositions;

        List<float> cloudMultiplier;

        List<Enemy> enemies;

        Random random = new Random();

        /// <summary>
        /// Read by LoadContent and begin. When begin runs, this must not exceed the number of grass
        /// sprites LoadContent created.
        /// </summary>
        int _grassAmount = 7;

        GraphicsDevice graphicsDevice;

        /// <summary>
        /// The world scroll offset in pixels, set by the caller and read by update.
        /// </summary>
        public float position { get; set; }

        /// <summary>
        /// Source rectangles in the buildings sheet. Each building Animation shows one fixed frame
        /// from this list.
        /// </summary>
        Rectangle[] buildingRects = new Rectangle[] 
        { 
            new Rectangle(0, 36, 105, 251), 
            new Rectangle(114, 9, 74, 280),
            new Rectangle(198, 77, 105, 212),
            new Rectangle(318, 33, 105, 256),
            new Rectangle(432, 97, 90, 192),
            new Rectangle(530, 23, 269, 266),
            new Rectangle(818, 78, 204, 211),
            new Rectangle(1048, 0, 256, 289),
            new Rectangle(1308, 138, 118, 151),
            new Rectangle(1436, 57, 118, 232),
            new Rectangle(1566, 189, 49, 100),
            new Rectangle(1628, 96, 90, 192),
            new Rectangle(0, 554, 73, 68),
            new Rectangle(76, 558, 55, 64),
            new Rectangle(139, 524, 59, 98),
            new Rectangle(209, 542, 33, 80),
            new Rectangle(275, 540, 33, 82),
            new Rectangle(338, 482, 52, 140),
            new Rectangle(422, 300, 242, 322),
            new Rectangle(702, 457, 129, 165),
            new Rectangle(854, 495, 49, 127),
            new Rectangle(913, 554, 62, 68),
            new Rectangle(979, 432, 38, 190),
            new Rectangle(1044, 420, 89, 202)
        };

        /// <summary>
        /// The first nine rectangles (frames 0-8) are back grass and the last five (9-13) are
        /// foreground. The two draw methods split on that index.
        /// </summary>
        Rectangle[] grassRects = new Rectangle[] {
            new Rectangle(0, 0, 79, 56),
            new Rectangle(0, 60, 76, 64),
            new Rectangle(225, 0, 57, 48),
            new Rectangle(283, 0, 65, 45),
            new Rectangle(350, 0, 37, 26),
            new Rectangle(387, 0, 65, 45),
            new Rectangle(453, 0, 47, 33),
            new Rectangle(501, 0, 55, 46),
            new Rectangle(557, 0, 51, 36),

            //grass foreground
            new Rectangle(81, 0, 143, 112),
            new Rectangle(225, 50, 109, 77),
            new Rectangle(335, 47, 149, 84),
            new Rectangle(485, 69, 89, 63),
            new Rectangle(576, 60, 85, 72)
        };

        Rectangle[] cloudRects = new Rectangle[] { 
            new Rectangle(0, 0,  135, 57),
            new Rectangle(136, 0,  399, 134),
            new Rectangle(0, 77, 135, 57 ),
            new Rectangle(0, 136, 399, 134), 
            new Rectangle(400, 136, 135, 57), 
            new Rectangle(0, 270, 251, 87), 
            new Rectangle(252, 272, 261, 64), 
            new Rectangle(0, 360, 399, 134), 
            
            new Rectangle(402, 360, 135, 57), 
            new Rectangle(0, 494, 251, 87), 
            new Rectangle(273, 496, 261, 64) 
        };

        public World()
        {
        }

        public void Initialize(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            viewPort = graphicsDevice.Viewport.Bounds;
        }

        public void LoadContent(ContentManager Content)
        {
            enemies = new List<Enemy>();
            cloudTex = Content.Load<Texture2D>("clouds");
            buildingTex = Content.Load<Texture2D>("buildings");
            grass = new List<Animation>();
            grassPositions = new List<int>();
            buildingPositions = new List<int>();
            buildings = new List<Animation>();
            clouds = new List<Animation>();
            cloudPositions = new List<int>();
            cloudMultiplier = new List<float>();

            // Two sprites are made per rectangle, so every look appears twice. With 24 rectangles
            // that gives 48 buildings, using frames 0..23 and then 0..23 again.
            for (int i = 0; i < ((buildingRects.Length) * 2); i++)
            {
                Animation a = new Animation(buildingTex, buildingRects.Length);
                a.RectangleList = buildingRects;
                a.Location = new Vector2();
                a.LoopOptions = LoopOptions.NoPlayBack;
                
                a.CurrentFrame = i % (buildingRects.Length);
                buildingPositions.Add(0);
                buildings.Add(a);

            }


            skyline = Content.Load<Texture2D>("bg-slow-taysreso");

            groundBegin = Content.Load<Texture2D>("maa-alku-taysreso");

            groundLoop = Content.Load<Texture2D>("maa-loop-taysreso");

            grassTex = Content.Load<Texture2D>("grass");


            // Back and front grass each keep their own running X, so each row spaces itself
            // independently.
            int pLastXB = 0;
            int pLastXF = 0;


            for (int i = 0; i < _grassAmount; i++)
            {
                Animation a = new Animation(grassTex, grassRects.Length);
                a.LoopOptions = LoopOptions.NoPlayBack;
                a.RectangleList = grassRects;


                // Every third sprite (i = 0, 3, 6) is foreground, so 7 sprites give 3 front and 4
                // back.
                if (i % 3 != 0)
                {
                    pLastXB = randomizeGrass(a, 300 + pLastXB, i % 3 == 0);
                }
                else
                {
                    pLastXF = randomizeGrass(a, 300 + pLastXF, i % 3 == 0);
                }

                grass.Add(a);
                grassPositions.Add((int)a.Location.X);

            }

            for (int i = 0; i < cloudRects.Length; i++)
            {
                Animation a = new Animation(cloudTex, cloudRects.Length);
                
                a.Location = new Vector2();
                a.CurrentFrame = i;               
                a.RectangleList = cloudRects;
                clouds.Add(a);
                // Each cloud gets a 300 px slot plus up to 399 px of jitter, so neighbouring
                // clouds may overlap.
                randomizeCloud(a, (i) * 300);

                a.LoopOptions = LoopOptions.NoPlayBack;

                cloudPositions.Add((int)a.Location.X);

            }

            // Only X and Width of these source rectangles change later. Heights stay fixed from
            // the viewport or the loop texture.
            sourceRectBegin = new Rectangle(viewPort.X, viewPort.Y,
                viewPort.Width, viewPort.Height);
            sourceRectLoop = new Rectangle(viewPort.X, viewPort.Y,
                viewPort.Width, groundLoop.Height);

            sourceRectSkyline = new Rectangle(viewPort.X, viewPort.Y,
                viewPort.Width, viewPort.Height);


            // A fixed seed, so the first city layout is the same every time.
            buildWorld(123);

        
        }

        private void randomizeCloud(Animation ca, int offsetX)
        {
            ca.Location.X = offsetX + (random.Next() % 400);
            // The vertical range runs from 0 up to 179 minus the cloud height, then 0-99 is
            // subtracted, so a cloud can sit partly above the top edge.
            ca.Location.Y = random.Next() % (180 - ca.CurrentRectangle.Height) - (random.Next() % 100);
        }

        private int randomizeGrass(Animation ga, int offsetX, bool isForeground)
        {
            int lastX;

            if (!isForeground)
            {
                // Back grass takes frames 0-8 and sits at y 330-339. The returned X is the
                // sprite's left edge, so the next sprite in the row starts after this one. For
                // example, an offset of 300, a width of 79 and a random 50 give X = 429.
                ga.CurrentFrame = random.Next() % 9;
                lastX = (random.Next() % 100) + ga.CurrentRectangle.Width + offsetX;
                ga.Location = new Vector2(lastX, 330 + (random.Next() % 10));
            }
            else
            {
                // Foreground grass takes frames 9-13 and rests on the bottom edge, up to 19 px
                // lower.
                ga.CurrentFrame = (random.Next() % 5) + 9;
                lastX = (random.Next() % 200) + ga.CurrentRectangle.Width + offsetX;
                ga.Location = new Vector2(lastX, viewPort.Height - ga.CurrentRectangle.Height + (random.Next() % 20));
            }

            return lastX;
        }

        /// <summary>
        /// Re-scatters grass and clouds the same way LoadContent does, reusing the existing
        /// sprites. Buildings keep their current layout.
        /// </summary>
        public void begin()
        {
            int pLastXB = 0;
            int pLastXF = 0;

            for (int i = 0; i < _grassAmount; i++)
            {

                Animation a = grass[i];

                if (i % 3 != 0)
                {
                    pLastXB = randomizeGrass(a, 300 + pLastXB, i % 3 == 0);
                }
                else
                {
                    pLastXF = randomizeGrass(a, 300 + pLastXF, i % 3 == 0);
                }
                grassPositions[i] = (int)a.Location.X;
            }

            for (int i = 0; i < cloudRects.Length; i++)
            {
                Animation a = clouds[i];

                a.CurrentFrame = i;
                randomizeCloud(a, (i) * 300);

                cloudPositions[i] = (int)a.Location.X;

            }

        }
        public void buildWorld(int seed)
        {
            buildWorld(seed, 500);
        }
        /// <summary>
        /// Deals the buildings in random order without repeats by removing a random one from the
        /// remaining list at each step. A given seed and start always produce the same row.
        /// </summary>
        public void buildWorld(int seed, int startBuildingsAt)
        {
            Random r = new Random(seed);

            List<Animation> newBList = new List<Animation>();

            int count = buildings.Count;

            int lastX = startBuildingsAt;

            for (int i = 0; i < count; i++)
            {

                int t = r.Next() % buildings.Count;
                Animation a = buildings[t];
                buildings.RemoveAt(t);

                a.Location.X = lastX;
                // The gap starts as r%40 - 10, which is -10..29, and about 30% of the time 300 is
                // added. Gaps above 20 are rounded down to a multiple of 20 (25 becomes 20, 305
                // becomes 300). Anything else becomes -2, so neighbours overlap by 2 px.
                int gap = (r.Next() % 40) + (r.NextDouble() < 0.3 ? 300 : 0) - 10;
                if (gap > 20) gap = (int)Math.Floor((float)gap / 20) * 20;
                else gap = -2;
                lastX += a.CurrentRectangle.Width + gap;
                // Buildings up to 300 px tall get Y = 360 - height, so their bottom sits at y 360.
                // A taller one (322) is placed as if it were 22 tall, at y 338, and extends below.
                a.Location.Y = 260 - (a.CurrentRectangle.Height > 300 ? a.CurrentRectangle.Height - 300 : a.CurrentRectangle.Height) + 100;


                // Positions are written in the new order, so buildingPositions[i] matches
                // newBList[i].
                buildingPositions[i] = (int)a.Location.X;

                newBList.Add(a);
            }

            this.buildings = newBList;


        }
        public void update(GameTime gameTime)
        {


            // The begin strip of ground scrolls at full speed. Once less than a viewport width
            // remains, Width shrinks to what is left. Past the texture's end Width becomes zero or
            // negative, which drawBackground skips.
            sourceRectBegin.X = (int)(position);
            if (sourceRectBegin.X > groundBegin.Width - viewPort.Width)
            {
                sourceRectBegin.Width = groundBegin.Width - sourceRectBegin.X;
            }
            else
            {
                sourceRectBegin.Width = viewPort.Width;
            }

            // The loop ground starts 2000 px into the run and then repeats every groundLoop.Width.
            // Before that point its width is 0.
            sourceRectLoop.X = (int)(position - 2000.0f);
            if (sourceRectLoop.X < 0)
            {
                sourceRectLoop.X = 0;
                sourceRectLoop.Width = 0;
            }
            else
            {
                sourceRectLoop.X = sourceRectLoop.X % groundLoop.Width;
                if (sourceRectLoop.X > groundLoop.Width - viewPort.Width)
                {
                    sourceRectLoop.Width = groundLoop.Width - sourceRectLoop.X;
                }
                else sourceRectLoop.Width = viewPort.Width;
            }


            // This half-speed result is then replaced by a fixed 5 px slice at X 0. drawBackground
            // stretches that slice over the whole viewport, so the sky does not scroll.
            sourceRectSkyline.X = ((int)(position / 2.0f)) % skyline.Width;
            if (sourceRectSkyline.X > skyline.Width - viewPort.Width)
            {
                sourceRectSkyline.Width = skyline.Width - sourceRectSkyline.X;
                if (sourceRectSkyline.Width < 0) sourceRectSkyline.Width = 0;
            }
            else sourceRectSkyline.Width = viewPort.Width;
            sourceRectSkyline.Width = 5;
            sourceRectSkyline.X = 0;




            int count = buildings.Count;

            // When the quarter-speed view has passed the last building's base X by half a
            // viewport, the whole row is relaid starting two viewports ahead. For example, at
            // position 4000 with an 800 px viewport the view is at 1000, which triggers once the
            // last X is below 600. The seed comes from the first position, so the next layout is
            // repeatable.
            if ((position / 4.0f) > buildingPositions[buildingPositions.Count - 1] + viewPort.Width/2)
            {
                buildWorld((buildingPositions[0] + 1324) % 125423, (int)((position / 4.0f) + viewPort.Width*2.0f));
            }

            for (int i = 0; i < count; i++)
            {
                Animation a = buildings[i];


                a.Location.X = buildingPositions[i] - position / 4.0f;
            }

            for (int i = 0; i < grass.Count; i++)
            {
                Animation a = grass[i];

                a.Location.X = grassPositions[i] - position;
                if ((a.Location.X + a.CurrentRectangle.Width) < 0)
                {

                    // The offset is in world units, so once the next update subtracts position the
                    // sprite lands at least 100 px past the right edge.
                    randomizeGrass(a, (int)(position + viewPort.Width + 100.0f), i % 3 == 0);
                    grassPositions[i] = (int)a.Location.X;
                }
            }

            for (int i = 0; i < clouds.Count; i++)
            {
                Animation a = clouds[i];

                a.Location.X = cloudPositions[i] - position / 6.0f;
                if ((a.Location.X + a.CurrentRectangle.Width) < 0)
                {
                    // Uses the same one-sixth scale as the clouds' scroll, so the cloud reappears
                    // at least two viewports ahead.
                    randomizeCloud(a, (int)(position / 6.0f + viewPort.Width*2));


                    cloudPositions[i] = (int)a.Location.X;
                }
            }

        }

        public void drawBackground(SpriteBatch spriteBatch, GameTime gameTime, Color color)
        {
            // tempRect is reused below as the destination for each ground draw.
            Rectangle tempRect = new Rectangle(sourceRectSkyline.X, sourceRectSkyline.Y,
                sourceRectSkyline.Width, sourceRectSkyline.Height);
            tempRect.X = 0;
            spriteBatch.Draw(skyline, viewPort, sourceRectSkyline, color);

            for (int i = 0; i < clouds.Count; i++)
            {

                clouds[i].Draw(gameTime, spriteBatch, color);
            }
            int count = buildings.Count;

            for (int i = 0; i < count; i++)
            {
                Animation a = buildings[i];

                a.Draw(gameTime, spriteBatch, color);
            }

            tempRect.X = 0;
            tempRect.Width = sourceRectBegin.Width;
            // The ground is bottom-aligned, and the destination width equals the source width, so
            // it draws unscaled.
            tempRect.Y = viewPort.Height - groundBegin.Height;
            if (sourceRectBegin.Width > 0) spriteBatch.Draw(groundBegin, tempRect, sourceRectBegin, color);

            // Once the begin strip covers less than 800 px, loop ground fills the remainder.
            if (sourceRectBegin.Width < 800)
            {
                tempRect.Height = groundLoop.Height;
                tempRect.Y = viewPort.Height - tempRect.Height;
                if (sourceRectBegin.Width > 0)
                {
                    // While part of the begin strip still shows, the loop is drawn right after it,
                    // starting from the loop texture's X 0.
                    tempRect.X = sourceRectBegin.Width;
                    tempRect.Width = viewPort.Width - sourceRectBegin.Width;
                    sourceRectLoop.Width = tempRect.Width;
                    sourceRectLoop.X = 0;
                }
                else
                {
                    tempRect.X = 0;
                    tempRect.Width = sourceRectLoop.Width;
                }
                spriteBatch.Draw(groundLoop, tempRect, sourceRectLoop, color);

                // Once the loop texture has run out before the right edge, its start is drawn
                // again to fill the gap.
                if (sourceRectLoop.Width < 800 && sourceRectBegin.Width <= 0)
                {
                    tempRect.X = sourceRectLoop.Width;
                    tempRect.Width = viewPort.Width - sourceRectLoop.Width;
                    sourceRectLoop.Width = viewPort.Width - sourceRectLoop.Width;
                    sourceRectLoop.X = 0;
                    spriteBatch.Draw(groundLoop, tempRect, sourceRectLoop, color);
                }

            }

            for (int i = 0; i < grass.Count; i++)
            {
                // Only back grass (frames 0-8) is drawn here. Foreground grass is left for
                // drawForeground, so other sprites can be drawn between the two calls.
                if (grass[i].CurrentFrame < 9) grass[i].Draw(gameTime, spriteBatch, color);
            }

        }

        public void drawForeground(SpriteBatch spriteBatch, GameTime gameTime, Color color)
        {
            
            for (int i = 0; i < grass.Count; i++)
            {
                if(grass[i].CurrentFrame > 8) grass[i].Draw(gameTime, spriteBatch, color);
            }
        }

        public int GrassAmount
        {
            get { return _grassAmount; }
            set { _grassAmount = value; }
        }
    }
}
