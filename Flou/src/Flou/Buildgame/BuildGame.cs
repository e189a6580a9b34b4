/*
 * A touch-tracing minigame: numbered shapes arrive on a belt, and the player traces the outline of
 * the current shape on a drawing screen. While a finger is down, Update records each touch
 * position into touchHistory. When the finger lifts, each recorded point is matched to its nearest
 * polygon edge, and the result adds to TotalScore and failCount. A failCount above 100 ends the
 * run. Once the belt reports all shapes done, story play passes the level with a star count, and
 * infinite play shows the point screen. LoadContent must run before Restart or Update, because
 * those use the belt, screen, gas bottle and shape list it creates.
 */
using Common.Easing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Flou.Buildgame
{
    public class BuildGame : Gamepart
    {
        /// <summary>
        /// When true, Restart gives the belt 999999 shapes and finishing shows the point screen;
        /// when false, Amount shapes are used and finishing leads to the level-pass path.
        /// </summary>
        public bool InfinitePlay = true;
        public int Amount = 0;
        /// <summary>
        /// Per-shape factors that shrink a stroke from drawing-screen coordinates onto the belt's
        /// copy of the shape, indexed by shape number minus one like shapeList.
        /// </summary>
        private float[] beltScale = new float[] { 0.64f, 0.46f, 0.72f, 0.62f, 0.61f, 0.57f, 0.61f };
        /// <summary>
        /// Screen-pixel area whose touch hides the tutorial lightbox; only the first touch is
        /// tested.
        /// </summary>
        private Rectangle closeTut = new Rectangle(714, 27, 50, 50);

        /// <summary>
        /// Positions of the stroke in progress, in screen coordinates; cleared after every
        /// evaluation.
        /// </summary>
        private List<Vector2> touchHistory;
        private ParticleEngine _particleEngine;

        private List<Vector2> targetShape;
        private List<List<Vector2>> shapeList;

        private Texture2D particle;

        private int tutorialStep = 0;

        private float fadeNextIn = 0f;

        /// <summary>
        /// Frame counter for the exit animation after a story level is passed: frames 1 to 29 slide
        /// the gas bottle and fold the screen, and at 40 the game leaves.
        /// </summary>
        private int runaway = 0;
        private Texture2D bg;

        /// <summary>
        /// Frames left during which the belt and touch input stay paused; set to 100 after a stroke
        /// of two or more points, then counted down to zero.
        /// </summary>
        private int delay = 0;

        private System.Random rnd;
        /// <summary>
        /// Stays true until the close area is touched, so the lightbox is shown again on every
        /// frame a shape waits in position.
        /// </summary>
        private bool firstShape = false;

        private int completedShapes = 0;

        /// <summary>
        /// Zero when idle; a failed trace sets it to 1, it then rises by one per frame and returns
        /// to zero after passing 80; the screen reads it each frame.
        /// </summary>
        private int failTimer = 0;
        /// <summary>
        /// Accumulated penalty: up to 20 per trace. Above 100 it ends the run, and calculateStars
        /// reads it.
        /// </summary>
        private float failCount = 0;
        /// <summary>
        /// Polygon vertices in the shape's local coordinates; edges run from each vertex to the
        /// next, and the last vertex joins back to the first.
        /// </summary>
        private Vector2[] shape1 = new Vector2[]{new Vector2(93,4),
        new Vector2(130,58),
        new Vector2(110,242),
        new Vector2(56,247),
        new Vector2(3,102),

        };
        private Vector2[] shape2 = new Vector2[]{new Vector2(74,2),
        new Vector2(160,2),
        new Vector2(160,74),
        new Vector2(233,74),
        new Vector2(233,160),
        new Vector2(160,160),
        new Vector2(160,233),
        new Vector2(74,233),
        new Vector2(74,160),
        new Vector2(2,160),
        new Vector2(2,74),
        new Vector2(74,74),
        };

        private Vector2[] shape3 = new Vector2[]{new Vector2(96,3),
        new Vector2(140,55),
        new Vector2(120,98),
        new Vector2(140,133),
        new Vector2(117,159),
        new Vector2(131,194),
        new Vector2(114,241),
        new Vector2(7,240),
        new Vector2(48,194),
        new Vector2(10,125),
        new Vector2(48,98),
        new Vector2(35,54),
        };

        private Vector2[] shape4 = new Vector2[]{new Vector2(65,2),
        new Vector2(188,2),
        new Vector2(249,61),
        new Vector2(187,119),
        new Vector2(65,119),
        new Vector2(4,61),
        };

        private Vector2[] shape5 = new Vector2[]{new Vector2(2,2),
        new Vector2(115,2),
        new Vector2(115,236),
        new Vector2(2,236),
        };

        private Vector2[] shape6 = new Vector2[]{new Vector2(125,5),
        new Vector2(231,162),
        new Vector2(207,234),
        new Vector2(41,234),
        new Vector2(3,165),
        };

        private Vector2[] shape7 = new Vector2[]{new Vector2(58,9),
        new Vector2(184,2),
        new Vector2(254,108),
        new Vector2(199,220),
        new Vector2(72,228),
        new Vector2(3,122),
        };

        private bool _leavinGame;
        private GasBottle gas;
        private Lightbox _tutorialLightbox;

        public BuildGame() : base()
        {
        }

        private void setShapeAmount(int shapeAmount)
        {
            belt.ShapeAmount = shapeAmount;
        }

        public override void Begin(GameTime gameTime)
        {

            Restart();
        }

        private void createShape()
        {
        }

        /// <summary>
        /// Reseeds from RandomSeed so a restart replays the same belt sequence, and hands that same
        /// generator to the belt.
        /// </summary>
        public override void Restart()
        {
            base.Restart();
            rnd = new Random(RandomSeed);
            gas.Begin();
            belt.rnd = rnd;
            screen.Begin();
            _leavinGame = false;

            completedShapes = 0;

            failTimer = 0;
            failCount = 0;

            // Infinite play uses a shape count large enough not to run out in practice.
            if (InfinitePlay) setShapeAmount(999999);
            else setShapeAmount(Amount);

            belt.Begin();
            fadeNextIn = 1;
            tutorialStep = 0;
            TotalScore = 0;
            ShowReset = false;

            firstShape = true;
            delay = 0;
            runaway = 0;
        }

        public override void End(GameTime gameTime)
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Adds the shapes in order, so shape number n maps to shapeList[n - 1] and beltScale[n
            // - 1].
            _tutorialLightbox = new Lightbox() { Texture = Content.Load<Texture2D>("Tutorial//3kentta-tutorial-01") };

            shapeList = new List<List<Vector2>>();
            shapeList.Add(shape1.ToList());
            shapeList.Add(shape2.ToList());
            shapeList.Add(shape3.ToList());
            shapeList.Add(shape4.ToList());
            shapeList.Add(shape5.ToList());
            shapeList.Add(shape6.ToList());
            shapeList.Add(shape7.ToList());
            gas = new GasBottle();
            gas.LoadContent(Content);
            belt = new Belt();
            belt.LoadContent(Content);
            screen = new DrawScreen();
            screen.LoadContent(Content);

            bg = Content.Load<Texture2D>(@"build\factory-bg");

            touchHistory = new List<Vector2>();

            _particleEngine = new ParticleEngine();

            Dictionary<ParticleEngine.Type, Texture2D> textureMap = new Dictionary<ParticleEngine.Type, Texture2D>();

            // Particle textures are built in code: a 10x10 texture filled with one packed colour
            // value, and a 4x4 all-white one.
            particle = new Texture2D(Graphics.GraphicsDevice, 10, 10);

            uint[] particlePixels = new uint[100];
            for (int a = 0; a < 100; a++) particlePixels[a] = 0x1000ff00;
            particle.SetData(particlePixels);

            textureMap.Add(ParticleEngine.Type.DEFAULT, particle);

            rainbowParticle = new Texture2D(Graphics.GraphicsDevice, 4, 4);
            uint[] rainbowPixels = new uint[4 * 4];
            for (int a = 0; a < 4 * 4; a++) rainbowPixels[a] = 0xffffffff;
            rainbowParticle.SetData(rainbowPixels);
            textureMap.Add(ParticleEngine.Type.RAINBOW, rainbowParticle);

            _particleEngine.initialize(textureMap);
        }
        private Belt belt;
        private Texture2D rainbowParticle;
        private DrawScreen screen;

        /// <summary>
        /// Runs the belt, gas, lightbox, screen and particles first. Overlays then block input, and
        /// the rest handles tracing, failure and the end of play.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The belt only advances while no post-trace delay is pending; delay is clamped so it
            // never goes below zero.
            if (delay == 0) belt.Update(gameTime);
            delay--;
            if (delay < 0) delay = 0;
            if (belt.ShapeInPosition && !belt.ShapeComplete)
            {
                if (firstShape && Tutorial) _tutorialLightbox.Show();
                screen.currentShape = belt.CurrentShape;
                // targetShape is kept after the shape leaves, and the release branch below relies
                // on it.
                targetShape = shapeList[screen.currentShape.Value - 1];
            }
            else
            {
                screen.currentShape = null;
            }
            gas.Update(gameTime);
            if (Tutorial) _tutorialLightbox.Update(gameTime);
            screen.Update(gameTime);

            TouchCollection touches = TouchPanel.GetState();

            if (Tutorial && touches.Count > 0 && closeTut.Contains((int)touches[0].Position.X, (int)touches[0].Position.Y))
            {
                firstShape = false;
                _tutorialLightbox.Hide();
            }
            _particleEngine.update();
            if (ShowReset || ShowPointScreen || _tutorialLightbox.IsVisible) return;
            // Finger down: records the point and spawns particles along the gap to the previous
            // point, one per two pixels (a 20-pixel jump gives 10).
            if (touches.Count > 0 && belt.ShapeInPosition && !belt.ShapeComplete && delay == 0 && failCount <= 100)
            {
                Vector2 point = touches[0].Position;
                if (touchHistory.Count > 0)
                {
                    var touch = touchHistory[touchHistory.Count - 1];
                    var dif = (touch - point).Length();
                    _particleEngine.spawn(touch, point, (int)(dif / 2), 3, 3, 0, -2, -2, 4, 4, ParticleEngine.Type.DEFAULT);
                }
                touchHistory.Add(point);
            }
            else if (touchHistory.Count > 0 && belt.ShapeInPosition && delay == 0 && failCount <= 100)
            {
                // Finger lifted with a recorded stroke: each point is scored against the nearest
                // edge of targetShape.
                float offLineDistance = 0;
                int[] pointsPerEdge = new int[targetShape.Count];
                for (int a = 0; a < targetShape.Count; a++) pointsPerEdge[a] = 0;
                for (int a = 0; a < touchHistory.Count; a++)
                {
                    float distance = 999999;
                    int nearestEdge = -1;
                    Vector2 point = touchHistory[a];
                    for (int b = 0; b < targetShape.Count; b++)
                    {
                        // Edge b runs from vertex b to vertex b+1, with the modulo wrapping the
                        // last vertex to the first, shifted into screen space by shapePosition
                        // minus shapeOrigin.
                        Vector2 p1 = (targetShape[b]) + screen.shapePosition - screen.shapeOrigin;
                        Vector2 p2 = (targetShape[(b + 1) % targetShape.Count]) + screen.shapePosition - screen.shapeOrigin;
                        float pointLineDist = Math.Abs(calculatePointToLineDistance(point, p1, p2));
                        if (pointLineDist < distance) { distance = pointLineDist; nearestEdge = b; }
                        if (a > 0)
                        {
                            // Maps the stroke onto the belt by removing the screen offset,
                            // scaling, and adding belt.shapePosition; for shape 4 (factor 0.62), a
                            // point 100 px right of the offset lands 62 px right of
                            // belt.shapePosition.
                            Vector2 beltPoint = -(screen.shapePosition - screen.shapeOrigin) + point;
                            Vector2 previousBeltPoint = -(screen.shapePosition - screen.shapeOrigin) + touchHistory[a - 1];
                            beltPoint = (belt.shapePosition) + beltPoint * beltScale[screen.currentShape.Value - 1];
                            previousBeltPoint = (belt.shapePosition) + previousBeltPoint * beltScale[screen.currentShape.Value - 1];
                            var dif = (beltPoint - previousBeltPoint).Length();
                            _particleEngine.spawn(previousBeltPoint, beltPoint, (int)(dif / 2), 3, 6, 5, -2, -0.4, 4, 4, ParticleEngine.Type.RAINBOW, false, (float)a / touchHistory.Count * 80);
                            delay = 100;
                        }
                    }
                    pointsPerEdge[nearestEdge]++;
                    // Distances within the tolerance (10 without a Level, 18 with one) cost
                    // nothing; larger ones count in full.
                    offLineDistance += distance > (Level == null ? 10 : 18) ? distance : 0;
                }
                // A trace passes only if every edge was nearest to at least one point and the
                // average counted distance is below 20.
                bool goodshape = true;
                for (int a = 0; a < targetShape.Count; a++)
                {
                    goodshape &= pointsPerEdge[a] > 0;
                }
                goodshape = offLineDistance / touchHistory.Count < 20 ? goodshape : false;
                // A pass with offLineDistance 200 over 10 points gives min(20, 200/20) = 10, so
                // (20 - 10) * 50 = 500 points; a fail scores 0, and a perfect pass 1000.
                TotalScore += (int)((20 - (goodshape ? Math.Min(20, offLineDistance / (touchHistory.Count * 2)) : 20)) * 50);
                // The same pass adds min(20, 200/10*2) = 20 here; each fail adds 20, so a sixth
                // fail in a row takes the count to 120.
                failCount += goodshape ? Math.Min(20, offLineDistance / touchHistory.Count * 2) : 20;
                touchHistory.Clear();
                _particleEngine.halt(false);

                if (goodshape)
                {
                    belt.ShapeComplete = true;
                    tutorialStep++;

                    failTimer = 0;
                    fadeNextIn = 1.0001f;
                    completedShapes++;
                }
                else
                {
                    failTimer = 1;
                }
            }

            if (failTimer > 0) failTimer++;
            if (failTimer > 80) failTimer = 0;
            screen.failTimer = failTimer;

            gas.failCount = failCount;
            // Over the limit, the waiting shape is marked done and ShapeAmount is set to zero so
            // the belt runs out of shapes.
            if (failCount > 100 && belt.ShapeInPosition)
            {
                belt.ShapeComplete = true;
                belt.ShapeAmount = 0;
            }
            if (failCount > 100)
            {

                // Each frame over the limit, particles spawn at a fixed point and the gas bottle's
                // flouPos moves 10 px right.
                _particleEngine.spawn(new Vector2(54, 258), new Vector2(54, 258), 10, 1, 7, 10, -1, -1, 2, -5, ParticleEngine.Type.RAINBOW);
                gas.flouPos.X += 10;
            }

            // Play finishes once the belt is done, either after the fail limit or in story play
            // without it.
            if ((failCount >= 100 && belt.ShapesDone) || (belt.ShapesDone && failCount < 100 && !InfinitePlay))
            {
                _scoreScreen.TotalScore = TotalScore;
                Finished = true;
                if (!InfinitePlay)
                {

                    // Story play over the limit shows the reset screen; otherwise the runaway
                    // animation runs and then the level is passed.
                    if (failCount > 100)
                    {
                        ShowReset = true;
                    }
                    else
                    {
                        if (!_leavinGame)
                        {
                            runaway++;
                            if (runaway < 30)
                            {
                                gas.flouPos.X -= 14;
                                // Folds the screen as runaway rises; at runaway 15 the progress is
                                // 1 - 15/30 = 0.5.
                                screen.unfoldProgress = (1 - ((float)runaway / 30));
                            }
                            else if (runaway >= 40f)
                            {
                                // Set before leaving so the pass and navigation happen only once.
                                _leavinGame = true;
                                Playerdata.Current.PassLevel((int)Level, calculateStars());
                                Game.GotoStoryMainMenu();
                            }
                        }
                    }
                }
                else
                {
                    if (!_leavinGame)
                    {
                        ShowPointScreen = true;
                    }
                }

            }
        }

        /// <summary>
        /// Maps the penalty to stars: below 23 gives 3 stars, below 82 gives 2, below 100 gives 1,
        /// and otherwise 0; failCount 40 gives 2 stars.
        /// </summary>
        private int calculateStars()
        {
            if (failCount < 23f)
                return 3;
            if (failCount < 82f)
                return 2;
            if (failCount < 100f)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Distance from a point to the segment p1–p2. The projection fraction is dot(point - p1,
        /// d) / |d|², where d = p2 - p1. If that fraction lies in [0, 1], the perpendicular
        /// distance from the cross product is used; otherwise the distance to the nearer endpoint
        /// is used. For p1 (0,0) and p2 (10,0), point (5,3) gives 0.5 and distance 3, and point
        /// (13,4) gives 1.3 and distance 5 to p2.
        /// </summary>
        private float calculatePointToLineDistance(Vector2 point, Vector2 p1, Vector2 p2)
        {
            float pointx = point.X;
            float pointy = point.Y;
            float p1x = p1.X;
            float p1y = p1.Y;
            float p2x = p2.X;
            float p2y = p2.Y;
            double deltaA = (pointx - p1x) * (p2x - p1x) + (pointy - p1y) * (p2y - p1y);
            double deltaB = (p2x - p1x) * (p2x - p1x) + (p2y - p1y) * (p2y - p1y);
            double segmentFraction = deltaA / deltaB;

            double xx = p1x + segmentFraction * (p2x - p1x);
            double yy = p1y + segmentFraction * (p2y - p1y);


            double mag = ((p1y - pointy) * (p2x - p1x) - (p1x - pointx) * (p2y - p1y)) / deltaB;
            float crossDist = (float)(Math.Abs(mag) * Math.Sqrt(deltaB));

            double x = xx;
            double y = yy;
            float length = 0;

            if (segmentFraction >= 0 && segmentFraction <= 1)
            {
                length = crossDist;
            }
            else
            {
                double deltaPoint1 =
                    (pointx - p1x) * (pointx - p1x)
                    + (pointy - p1y) * (pointy - p1y);
                double deltaPoint2 =
                    (pointx - p2x) * (pointx - p2x)
                    + (pointy - p2y) * (pointy - p2y);
                if (deltaPoint1 < deltaPoint2)
                {
                    x = p1x; y = p1y;
                    length = (float)Math.Sqrt(deltaPoint1);
                }
                else
                {
                    x = p2x; y = p2y;
                    length = (float)Math.Sqrt(deltaPoint2);
                }
            }

            return length;
        }

        /// <summary>
        /// Draws the background, belt, drawing screen and gas bottle in one batch. The tutorial
        /// lightbox appears only before the first passed trace. Overlays follow outside that batch,
        /// and particles are drawn last.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(bg, Vector2.Zero, Color.White);
            belt.Draw(gameTime, spriteBatch);
            screen.Draw(gameTime, spriteBatch);
            gas.Draw(gameTime, spriteBatch);

            if (Tutorial && tutorialStep == 0) _tutorialLightbox.Draw(spriteBatch, gameTime);

            spriteBatch.End();

            if (ShowReset) _resetScreen.Draw(spriteBatch, gameTime);
            if (ShowPointScreen)
            {
                _scoreScreen.Draw(spriteBatch, gameTime);
            }
            if (ShowReset) _resetScreen.Draw(spriteBatch, gameTime);
            _particleEngine.draw(spriteBatch);

        }

    }
}
