/*
 * Runs one round of an asteroid-defence minigame: asteroids fly in from off-screen toward a ship
 * in the middle, and the player destroys them by holding two fingers so the laser line between
 * them crosses an asteroid. LoadContent must run before Begin, because Begin calls Restart, which
 * resets the ship, tutorial lightbox and collectable spawner and refills the pool of waiting
 * asteroids. Each Update launches asteroids from that pool into the active list, damages or
 * collides them, and recycles destroyed ones back into the pool. Story rounds end after
 * LevelLength milliseconds once the field is clear, while survival rounds end when the ship's
 * health reaches zero and show a score screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using System.Linq;
using Flou.Storymode;

namespace Flou.AsteroidDefence
{
    public class AsteroidGame : Gamepart
    {
        /// <summary>
        /// Asteroids currently on screen; Update moves, damages and collides only these.
        /// </summary>
        private IList<Asteroid> _asteroids = new List<Asteroid>();
        /// <summary>
        /// Asteroids waiting to be launched; Update takes them from the front, and destroyed
        /// ordinary asteroids are reset and appended to the back.
        /// </summary>
        private IList<Asteroid> _asteroidPool = new List<Asteroid>();
        private SoundEffect _backgroundMusic;
        private Color _bgColor = Color.Teal;
        private Color _currentColor = Color.Teal;
        /// <summary>
        /// Replaced with a generator seeded by RandomSeed in LoadContent and again in Restart, so
        /// start positions, speeds and planet positions repeat for the same seed as long as the
        /// number of draws between them does too; Draw also takes values from it for the laser
        /// flicker.
        /// </summary>
        private Random _r = new Random(332);
        private ParticleEngine _particleEngine = new ParticleEngine();
        /// <summary>
        /// Ends of the laser line; both are set only while two touches, or one touch under a
        /// debugger, are down, and are cleared otherwise.
        /// </summary>
        Vector2? _touchPoint1;
        Vector2? _touchPoint2;
        Texture2D _lineTexture;
        Texture2D _shipTexture;
        Texture2D _planet1;
        Texture2D _planet2;
        Vector2 _planet1Position;
        Vector2 _planet2Position;
        Texture2D _bgTexture;
        List<Texture2D> _asteroidTextures;
        SpaceShip _spaceShip;
        int _asteroidAmount;
        /// <summary>
        /// Round length in milliseconds, compared against the total elapsed game time in Update.
        /// </summary>
        private int _levelLength;

        public int LevelLength
        {
            get { return _levelLength; }
            set { _levelLength = value; }
        }

        public int AsteroidAmount
        {
            get { return _asteroidAmount; }
            set { _asteroidAmount = value; }
        }
        double _spawnTime = 0;
        private bool _survivalMode = false;

        public bool SurvivalMode
        {
            get { return _survivalMode; }
            set { 
                _survivalMode = value;
                // Turning survival on resets the cap to 5, though Restart raises it to 30 for
                // survival rounds.
                if (value) _asteroidAmount = 5;
            }
        }
        TimeSpan _elapsedTime = TimeSpan.Zero;
        TimeSpan _totalElapsedTime = TimeSpan.Zero;
        Rectangle _bgTargetRect;
        Rectangle _bgSourceRect;
        bool _levelFailed;
        private List<Asteroid> toberemoved = new List<Asteroid>();
        private IList<Collectable> _collectedcollectables = new List<Collectable>();
        /// <summary>
        /// Parallax shift for the planets, derived from the sum of the two touch positions.
        /// </summary>
        private Vector2 _offset = Vector2.Zero;
        /// <summary>
        /// 0 while the tutorial popup is pending; asteroids stay frozen and the pool launches
        /// nothing until it is closed.
        /// </summary>
        private int tutorialStep = 0;
        private CollectableSpawner _cSpawner;
        private Lightbox _tutorialLightbox;
        private readonly static Rectangle CloseTutorialRectangle = new Rectangle(700, 30, 60, 60);
        private bool _movingOut;
        private bool _scoreScreenInitialized = false;

        /// <summary>
        /// Story-mode round: length in milliseconds and the number of asteroids in the pool, which
        /// also caps how many are on screen at once.
        /// </summary>
        public AsteroidGame(int levelLength, int asteroidAmount){
            _levelLength = levelLength;
            _asteroidAmount = asteroidAmount;
        }

        /// <summary>
        /// Survival round; Restart later raises the asteroid count to 30.
        /// </summary>
        public AsteroidGame()
        {
            _survivalMode = true;
            _asteroidAmount = 5;
        }

        private int _levelId;
        public int LevelId
        {
            get { return _levelId; }
            set { _levelId = value; }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _tutorialLightbox = new Lightbox() { Texture = Content.Load<Texture2D>("Tutorial//asteroid-tutorial") };
            _backgroundMusic = Content.Load<SoundEffect>("Music//flouspace");
            // Reseeds once RandomSeed is available from the base class.
            _r = new Random(RandomSeed);
            TouchPanel.EnabledGestures = GestureType.Tap;
            _lineTexture = Content.Load<Texture2D>("laser");
            _shipTexture = Content.Load<Texture2D>("flou-ufo-healthanimation");
            _bgTexture = Content.Load<Texture2D>("asteroids-bg");
            // The ship sits at a fixed spot, and every asteroid speed is aimed at its position.
            _spaceShip = new SpaceShip(_shipTexture, new Vector2(360, 210));
            _particleEngine.initialize(new Dictionary<ParticleEngine.Type, Texture2D>{ 
                { ParticleEngine.Type.DEFAULT, Content.Load<Texture2D>("touch-particle") }
            });
            _asteroidTextures = new List<Texture2D>();
            _asteroidTextures.Add(Content.Load<Texture2D>("asteroid1"));
            _asteroidTextures.Add(Content.Load<Texture2D>("asteroid2"));
            _asteroidTextures.Add(Content.Load<Texture2D>("asteroid3"));
            _asteroidTextures.Add(Content.Load<Texture2D>("asteroid4"));
            _asteroidTextures.Add(Content.Load<Texture2D>("asteroid5"));
            _asteroidTextures.Add(Content.Load<Texture2D>("asteroid6"));
            _planet1 = Content.Load<Texture2D>("planet1");
            _planet2 = Content.Load<Texture2D>("planet2");
            _bgTargetRect = new Rectangle(0, 0, 800, 480);
            // The source rectangle starts offset into the background texture and is later slid by
            // the touch positions to give a parallax effect.
            _bgSourceRect = new Rectangle(20, 30, 800, 480);
            _cSpawner = new CollectableSpawner();
        }

        /// <summary>
        /// Builds _asteroidAmount asteroids, each starting just off one screen edge and heading for
        /// the ship.
        /// </summary>
        private void FillAsteroidPool()
        {
            for (int i = 0; i < _asteroidAmount; i++)
            {
                var position = RandomizeStartLocation();
                
                var speed = RandomizeSpeed(position, _spaceShip.Position);
                var newAsteroid = new Asteroid(position, speed, _asteroidTextures);

                // A fresh random value from 15 to 29 is drawn for every index, so any number of
                // big asteroids, including none, can appear, and only when more than 15 are built.
                // A big one with scale 2 moves at half speed and gets four times the health.
                if (i == _r.Next(15)+15)
                {
                    float scale = 1.5f + (float)_r.NextDouble();
                    newAsteroid.Scale = scale;
                    newAsteroid.Speed = newAsteroid.Speed/scale;
                    newAsteroid.Health = (int)(newAsteroid.Health * (scale*2));
                }
	            _asteroidPool.Add(newAsteroid);
            }
        }

        private Vector2 RandomizePlanetPosition()
        {
            return new Vector2(_r.Next(960), _r.Next(600));
        }

        /// <summary>
        /// Returns a velocity pointing from position toward the ship whose length is the distance
        /// divided by 100 × speedSeed, with speedSeed in [1, 4). Example: 400 pixels away with
        /// speedSeed 2 gives a speed vector of length 2, so the speed grows with the distance.
        /// </summary>
        private Vector2 RandomizeSpeed(Vector2 position, Vector2 shipPosition)
        {
            float speedSeed = (float)_r.NextDouble() * 3 + 1;
            float angle = (float)System.Math.Atan2(shipPosition.Y - position.Y, shipPosition.X - position.X);
            float distanceInPixels = Vector2.Distance(position, _spaceShip.Position);
            double asteroidSpeedX = (Math.Cos(angle) * distanceInPixels) / (100 * speedSeed);
            double asteroidSpeedY = (Math.Sin(angle) * distanceInPixels) / (100 * speedSeed);
            return new Vector2((float)asteroidSpeedX, (float)asteroidSpeedY);
        }

        /// <summary>
        /// Picks a random point on the 800×480 screen, then moves one coordinate just outside it.
        /// Each even/odd test on _r.Next(10) is a 50% choice, so the left (X −60), right (X 860),
        /// top (Y −60) and bottom (Y 520) edges each get about a quarter of the starts.
        /// </summary>
        private Vector2 RandomizeStartLocation()
        {
            int randomX = _r.Next(0, 800);
            int randomY = _r.Next(0, 480);
            Vector2 position = new Vector2(randomX, randomY);
            if (_r.Next(10) % 2 == 0)
            {
                if (_r.Next(10) % 2 == 0)
                {
                    position.X = -60;
                }
                else
                {
                    position.X = 860;
                }
            }
            else
            {
                if (_r.Next(10) % 2 == 0)
                {
                    position.Y = -60;
                }
                else
                {
                    position.Y = 520;
                }
            }
            return position;
        }

        public override void End(GameTime gameTime)
        {

        }

        /// <summary>
        /// Half the remaining health rounded up, plus one for collecting at least three
        /// collectables, capped at 3. Example: health 3 gives 2 stars, or 3 with three
        /// collectables; health 5 gives 3 either way.
        /// </summary>
        private int calculateStars()
        {
            int stars = (int)Math.Ceiling((double)_spaceShip.Health / 2);
            if (_collectedcollectables.Count >= 3)
            {
                stars++;
            }

            return Math.Min(3, stars);
        }

        /// <summary>
        /// Steps run in a fixed order: overlays and end states return early, then come timers and
        /// touch input, spawning, the tutorial, laser and ship collisions, and finally recycling of
        /// destroyed asteroids.
        /// </summary>
        public override void Update(GameTime gametime){
            base.Update(gametime);
            // Particles keep animating while paused or on the reset screen, because this runs
            // before those early returns.
            _particleEngine.update();
            if (HandlesBackButton)
            {
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    Quit();
                }
            }
            if (ShowReset)
            {
                _resetScreen.Update(gametime);
                return;
            }
            if (Paused)
            {
                return;
            }

            if (Finished && _survivalMode)
            {
                _scoreScreen.Update(gametime);
                return;
            }

            // Story round over: the pass and its star rating are recorded only the first time this
            // level is cleared, and then the round leaves. A failed round sets ShowReset together
            // with Finished, so the check above returns first and this branch is not reached while
            // the reset screen is up.
            if (Finished)
            {
                if (!_levelFailed)
                {
                    if (!Playerdata.Current.PassedLevelIds.Contains(LevelId))
                    {
                        Playerdata.Current.PassLevel(LevelId, calculateStars());
                    }
                }
                Game.GotoStoryMainMenu();
                return;
            }

            // Once the round is over, the ship plays its exit move each frame, and the round only
            // counts as finished after the ship has left the screen.
            if (_movingOut)
            {
                _spaceShip.HeitaVoltti();
                if (_spaceShip.MovedOut)
                {
                    Finished = true;
                }
            }

            if (_levelFailed)
            {
                HandlesBackButton = true;
                ShowReset = true;
                Finished = true;
            }	
            // Story rounds run out on time and survival rounds on health; a story round also waits
            // until no asteroid is left on screen before the ship exits.
            bool outOfTime = (_totalElapsedTime.TotalMilliseconds >= _levelLength && !_survivalMode);
            outOfTime = outOfTime || (_survivalMode && _spaceShip.Health <= 0);
            if (outOfTime && (_asteroids.Count == 0 || _survivalMode))
            {
                _movingOut = true;
                // The flag captures the score screen's total only once, not again on every later
                // frame.
                if (_survivalMode && !_scoreScreenInitialized)
                {
                    ShowPointScreen = true;
                    _scoreScreenInitialized = true;
                    _scoreScreen.TotalScore = TotalScore;
                }
            }

            // With no health left nothing below runs; a story round is marked failed here, and the
            // reset screen is raised on the next frame.
            if (_spaceShip.Health <= 0)
            {
                if (!_survivalMode)
                {
                    _levelFailed = true;
                }
                return;
            }

            toberemoved.Clear();
            _spaceShip.Update(gametime);

            // Timers stand still while the tutorial popup is on screen.
            if (!Tutorial || !_tutorialLightbox.IsVisible)
            {
                _elapsedTime += gametime.ElapsedGameTime;
                _totalElapsedTime += gametime.ElapsedGameTime;
            }
			
			var tc = TouchPanel.GetState();
            if (_survivalMode && _elapsedTime.TotalMilliseconds >= 5000)
            {
                _elapsedTime = TimeSpan.Zero;
            }
            // Two touches: the planets shift by the touch sum / 60, and the background crop eases
            // a tenth of the way toward the touch sum / 20 each frame. Example: touches at
            // (200,100) and (600,380) with crop X 20 give a target X of 40, so X becomes 20 − (20
            // − 40)/10 = 22.
            if (tc.Count == 2)
            {
                _touchPoint1 = tc[0].Position;
                _touchPoint2 = tc[1].Position;
                _offset = new Vector2((_touchPoint1.Value.X + _touchPoint2.Value.X) / 60, (_touchPoint1.Value.Y + _touchPoint2.Value.Y) / 60);
                _bgSourceRect.X -= (_bgSourceRect.X - (int)(((_touchPoint1.Value.X + _touchPoint2.Value.X) / 20))) / 10;
                _bgSourceRect.Y -= (_bgSourceRect.Y - (int)(((_touchPoint1.Value.Y + _touchPoint2.Value.Y) / 20))) / 10;
            }
            else if (tc.Count == 1 && System.Diagnostics.Debugger.IsAttached)
            {
                // With a single touch under a debugger a simulated second point is used. It starts
                // as the mirror of the touch through the screen centre, then moves 5 left and 2
                // down per frame, going up instead once its Y is 400 or more and right once its X
                // is 70 or less.
                _touchPoint1 = tc[0].Position;
                int directionY = 1;
                int directionX = -1;
                if (_touchPoint2.HasValue)
                {
                    if (_touchPoint2.Value.Y >= 400)
                    {
                        directionY = -1;
                    }
                    if (_touchPoint2.Value.Y <= 40)
                    {
                        directionY = 1;
                    }
                    if (_touchPoint2.Value.X >= 700)
                    {
                        directionX = -1;
                    }
                    if (_touchPoint2.Value.X <= 70)
                    {
                        directionX = 1;
                    }
                    _touchPoint2 = new Vector2(_touchPoint2.Value.X + directionX * 5, _touchPoint2.Value.Y + directionY * 2);
                }
                else
                {
                    _touchPoint2 = new Vector2(800-_touchPoint1.Value.X, 480-_touchPoint1.Value.Y);
                }
                _offset = new Vector2((_touchPoint1.Value.X + _touchPoint2.Value.X) / 60, (_touchPoint1.Value.Y + _touchPoint2.Value.Y) / 60);
                _bgSourceRect.X -= (_bgSourceRect.X - (int)(((_touchPoint1.Value.X + _touchPoint2.Value.X) / 20))) / 10;
                _bgSourceRect.Y -= (_bgSourceRect.Y - (int)(((_touchPoint1.Value.Y + _touchPoint2.Value.Y) / 20))) / 10;
            }
            else
            {
                // Any other touch count removes the laser line, so no asteroid is hit this frame.
                _touchPoint1 = null;
                _touchPoint2 = null;
            }

            // During the first tutorial step the spawner receives null instead of the game time. A
            // returned collectable is wrapped in an asteroid with its single texture and sent
            // toward the ship like the others; these skip the AsteroidAmount check below but count
            // toward it while on screen.
            Collectable c = _cSpawner.Spawn(Tutorial && tutorialStep == 0 ? null : gametime, false, !Level.HasValue);
            if (c != null)
            {
                c.Texture = Content.Load<Texture2D>(c.TextureName);
                Vector2 position = RandomizeStartLocation();
                Vector2 speed = RandomizeSpeed(position, _spaceShip.Position);
                var textures = new List<Texture2D>();
                textures.Add(c.Texture);
                var cAsteroid = new Asteroid(position, speed, textures);
                cAsteroid.SetAsCollectableItem(c);
                _asteroids.Add(cAsteroid);
            }

            // When Level has no value, the timer gets up to 20 extra milliseconds per frame, one
            // more for every 5 seconds played, so launches speed up. Example: after 50 seconds a
            // 16 ms frame adds 26, reaching the 500 threshold in about 20 frames instead of 32.
            _spawnTime += gametime.ElapsedGameTime.TotalMilliseconds + (!Level.HasValue ? (Math.Min(_totalElapsedTime.TotalSeconds / 5, 20)) : 0);
            if (_asteroidPool.Count != 0 && _spawnTime >= 500 && !outOfTime && _asteroids.Count < AsteroidAmount)
            {
                // The timer keeps growing during the first tutorial step, so an asteroid launches
                // as soon as the popup is closed.
                if (!Tutorial || tutorialStep != 0)
                {
                    var asteroid = _asteroidPool[0];
                    _asteroidPool.Remove(asteroid);
                    _asteroids.Add(asteroid);
                    _spawnTime = 0;
                }
            }

            //Tutorial
            _tutorialLightbox.Update(gametime);
            // The popup opens after 500 ms of play; only a single touch inside
            // CloseTutorialRectangle closes it and moves to the next step.
            if (Tutorial&&tutorialStep == 0 && _totalElapsedTime.TotalMilliseconds >= 500)
            {
                _tutorialLightbox.Show();
                if (tc.Count == 1)
                {
                    var touch = tc[0];
                    if (CloseTutorialRectangle.Contains(new Point((int)touch.Position.X, (int)touch.Position.Y)))
                    {
                        tutorialStep++;
                        _tutorialLightbox.Hide();
                    }
                }
            }
            foreach (Asteroid asteroid in _asteroids)
            {
                if(!Tutorial||tutorialStep != 0)asteroid.Update(gametime);
                _currentColor = _bgColor;
                if (_touchPoint1.HasValue && _touchPoint2.HasValue)
                {
                    Vector2 intersection;
                    // The laser hits when its segment crosses either diagonal of the asteroid's
                    // bounding rectangle. Damage equals the frame time in milliseconds, so an
                    // asteroid with health 1000 needs about one second of contact.
                    if (Intersects(_touchPoint1.Value, _touchPoint2.Value,
                            new Vector2(asteroid.Rectangle.Left, asteroid.Rectangle.Top),
                            new Vector2(asteroid.Rectangle.Right, asteroid.Rectangle.Bottom), out intersection)
                        || Intersects(_touchPoint1.Value, _touchPoint2.Value,
                            new Vector2(asteroid.Rectangle.Right, asteroid.Rectangle.Top),
                            new Vector2(asteroid.Rectangle.Left, asteroid.Rectangle.Bottom), out intersection))
                    {
                        _particleEngine.spawn(asteroid.Position, asteroid.Position, 40, 2, 8, 25, -4, -4, 8, 8,
                                                 ParticleEngine.Type.DEFAULT);
                        asteroid.Health -= (int) gametime.ElapsedGameTime.TotalMilliseconds;
                    }
                    // Destruction is only detected while both laser points exist.
                    if (asteroid.Health <= 0)
                    {
                        TotalScore += 61;
                        toberemoved.Add(asteroid);
                    }
                }
                if (asteroid.Rectangle.Intersects(_spaceShip.Rectangle))
                {
                    // The laser may already have queued this asteroid this frame; queuing it twice
                    // would reset it twice and add it to the pool twice.
                    if (!toberemoved.Contains(asteroid))
                    {
                        toberemoved.Add(asteroid);
                    }
                    if (asteroid.IsCollectableItem)
                    {
                        _collectedcollectables.Add(asteroid.CollectableItem);
                        TotalScore += 200;
                        // Each collectable restores one health point, up to 5.
                        _spaceShip.Health = _spaceShip.Health < 5 ? _spaceShip.Health + 1:_spaceShip.Health;
                    }
                    else
                    {
                        // Colliding with an ordinary asteroid costs 19 points, never going below
                        // zero.
                        TotalScore -= 19;
                        if (TotalScore < 0) TotalScore = 0;
                        _spaceShip.TakeDamage(gametime);
                    }
                }
            }

            // Removal happens after the loop because changing _asteroids while enumerating it with
            // foreach throws. Removed asteroids get a new start and speed; ordinary ones rejoin
            // the pool and collectable ones are dropped.
            foreach( Asteroid asteroid in toberemoved)
            {
                _asteroids.Remove(asteroid);
                var position = RandomizeStartLocation();
                asteroid.Reset(position, RandomizeSpeed(position, _spaceShip.Position));
                if (!asteroid.IsCollectableItem)
                {
                    _asteroidPool.Add(asteroid);
                }
            }

        }

        /// <summary>
        /// Background, planets, ship, laser, asteroids and tutorial popup share one sprite batch;
        /// the reset and score screens and the particles are drawn after it ends.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.GraphicsDevice.Clear(_currentColor);
            spriteBatch.Begin();
            spriteBatch.Draw(_bgTexture, _bgTargetRect, _bgSourceRect, Color.WhiteSmoke);
            spriteBatch.Draw(_planet1, _planet1Position + _offset, Color.White);
            spriteBatch.Draw(_planet2, _planet2Position + _offset, Color.White);
            _spaceShip.Draw(spriteBatch, gameTime);
            if (_touchPoint1.HasValue && _touchPoint2.HasValue && !Finished)
            {
                // Picking the laser colour draws from _r, so the number of frames drawn affects
                // the random values later used for asteroid starts.
                Color c = _r.Next(2) == 1 ? Color.White : new Color(220, 255, 255, 255);
                PrimitiveHelper.DrawLine(spriteBatch, _touchPoint1.Value, _touchPoint2.Value, _lineTexture, c);
            }

            foreach (Asteroid asteroid in _asteroids)
            {
                asteroid.Draw(gameTime, spriteBatch);
            }
            _tutorialLightbox.Draw(spriteBatch, gameTime);
            spriteBatch.End();
            if(ShowReset)
                _resetScreen.Draw(spriteBatch, gameTime);
            if (ShowPointScreen)
                _scoreScreen.Draw(spriteBatch, gameTime);
            if (!Finished)
            {
                _particleEngine.draw(spriteBatch);
            }
        }

        /// <summary>
        /// Plays the music and starts a fresh round.
        /// </summary>
        public override void Begin(GameTime gameTime)
        {
            SoundController.Current.PlayBackgroundMusic(_backgroundMusic);
            Restart();
        }

        /// <summary>
        /// Must follow LoadContent, because it uses the ship, lightbox and spawner created there.
        /// The generator is reseeded before planet positions and the pool are generated, and the
        /// ship is reset before FillAsteroidPool aims the asteroid speeds at it.
        /// </summary>
        public override void Restart()
        {
            base.Restart();
            // Survival rounds use a pool of 30, overriding the 5 set by the constructor or
            // SurvivalMode.
            if (SurvivalMode) {
                _asteroidAmount = 30;
            }
            ShowReset = false;
            tutorialStep = 0;
            _totalElapsedTime = TimeSpan.Zero;
            _tutorialLightbox.HideImmediatly();
            _r = new Random(RandomSeed);
            _movingOut = false;
            _spaceShip.Reset();
            _asteroids.Clear();
            _asteroidPool.Clear();
            TotalScore = 0;
            _planet1Position = RandomizePlanetPosition();
            _planet2Position = RandomizePlanetPosition();
            Paused = false;
            Finished = false;
            _levelFailed = false;
            _touchPoint2 = null;
            _touchPoint1 = null;
            _collectedcollectables.Clear();
            HandlesBackButton = false;
			FillAsteroidPool();
            _cSpawner.RandomSeed = RandomSeed;
            _cSpawner.CollectablesAmountToBeSpawned = 3;
            _cSpawner.init();
            // A survival round gets a zero timeframe instead of the level length.
            _cSpawner.TimeframeToSpawnAllCollectables = SurvivalMode ? 0 : LevelLength;
            _scoreScreenInitialized = false;
        }
        /// <summary>
        /// Segment–segment test: delta is the cross product of the two directions and is zero for
        /// parallel or collinear segments, which are reported as not crossing. t and u are the
        /// crossing positions along each segment and must lie in [0, 1]. Example: (0,0)–(2,2)
        /// against (0,2)–(2,0) gives delta −8, t = u = 0.5 and intersection (1,1).
        /// </summary>
        private static bool Intersects(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
        {
            intersection = Vector2.Zero;
            var da = a2 - a1;
            var db = b2 - b1;
            var delta = da.X * db.Y - da.Y * db.X;
            if (delta == 0) // parallel
                return false;              
            var c = b1 - a1;
            var t = (c.X * db.Y - c.Y * db.X) / delta;
            if (t < 0 || t > 1)
                return false;            
            var u = (c.X * da.Y - c.Y * da.X) / delta;
            if (u < 0 || u > 1)
                return false;            
            intersection = a1 + t * da;
            return true;
        }
    }

}
