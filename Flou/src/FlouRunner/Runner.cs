/*
 * Runs the side-scrolling runner stage, either as an endless run (no Level) or as a timed level
 * with an optional scripted tutorial. Begin seeds the generators and calls Restart, which resets
 * the world, Flou, the enemies and the bonus items. Update then scrolls the world by speed, moves
 * and updates enemies taken from the MonsterGenerator, and spawns bonus items from the
 * CollectableSpawner that the player drags onto Flou. It switches to a death or finish sequence
 * when either happens. In lefty mode touches and gestures are mirrored on input and the frame is
 * mirrored on output, so game logic keeps one orientation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Flou;
using Microsoft.Xna.Framework.Input;

namespace FlouRunner
{
    public class Runner : Gamepart
    {

        SpriteBatch spriteBatch;

        Flou flou;
        World world;
        MonsterGenerator generator;

        /// <summary>
        /// Active enemies; every place that removes or clears them hands them back to the generator
        /// first.
        /// </summary>
        List<Enemy> enemies;

        float speed = 1;
        Random rnd = new Random();
        /// <summary>
        /// World distance that must pass after lastSpawnPosition before the next enemy appears;
        /// Restart sets it to 500.
        /// </summary>
        float spawnDelay = 550;
        /// <summary>
        /// Starting at −490 with a delay of 500 means the first enemy appears once the world has
        /// moved more than 10 units.
        /// </summary>
        float lastSpawnPosition = -490;
        
        List<BonusItem> _bonusItems;
        IList<BonusItem> _collectedBonusItems;
        
        public TimeSpan LevelLength { get; set; }
        
        List<GestureSample> samples = new List<GestureSample>();

        Color _worldColor = Color.White;

        Texture2D tutorialIntro;
        Texture2D tutorialPipes;
        Texture2D tutorialBox;
        Texture2D tutorialBarrel;
        Texture2D tutorialBonusItem;
        Lightbox _lightBox;
        Lightbox _bubbleLightBox;


        bool died = false;
        /// <summary>
        /// World position where dying or finishing began; the closing animation runs until the
        /// world has been wound back 200 units from it.
        /// </summary>
        float deathPos;

        /// <summary>
        /// Advances only while the world is not halted; drives collectable spawning, the endless
        /// speed-up, the level end and the tutorial item timing.
        /// </summary>
        TimeSpan _totalGameTime = TimeSpan.Zero;
        /// <summary>
        /// Advances on every unpaused update, halted or not; used to show the tutorial intro after
        /// 500 ms.
        /// </summary>
        TimeSpan _totalGameUpdateTime = TimeSpan.Zero;
        ParticleEngine _particleEngine;

        /// <summary>
        /// Last position of the first touch, null when nothing touches, so particle trails don't
        /// join separate strokes.
        /// </summary>
        Vector2? _prev;
        Vector2 _flouUfoPosition = new Vector2(810, 250);

        Texture2D _flouUfo;

        SoundEffect _backgroundSE;

        /// <summary>
        /// Target that speed climbs toward; Restart sets it only in endless mode (to 4), where it
        /// is added to the time-based curve.
        /// </summary>
        public float speedTarget = 0;

        /// <summary>
        /// Freezes scrolling, enemy and item movement, spawning and game time while a tutorial card
        /// is shown.
        /// </summary>
        bool haltWorld = false;
        CollectableSpawner _cSpawner;
        /// <summary>
        /// Tutorial progress: 0 intro, 1 box, 2 gas pipe, 3 oil barrel, 4 wait for the first item,
        /// 5 drag an item, 6 wait for the second item, 7 done.
        /// </summary>
        int tutorialStep = 0;

        bool _movingOut = false;
        bool _finishing = false;

        /// <summary>
        /// Close button of the tutorial intro card, in 800×480 screen space.
        /// </summary>
        Rectangle IntroCloseLightBoxButtonRect = new Rectangle(410, 50, 70, 70);
        RenderTarget2D _renderTarget;

        Texture2D tutorialTryitOutBubble;
        Texture2D tutorialIntroBubble;

        public override void Begin(GameTime gameTime)
        {
            // Tap, free drag and flick gestures are read each Update and passed to the enemies.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.FreeDrag | GestureType.Flick;
            // Seeded from RandomSeed so the enemy sequence repeats for a given seed; Restart
            // reseeds it again.
            generator.rnd = new Random(RandomSeed);
            SoundController.Current.PlayBackgroundMusic(_backgroundSE);
            Restart();
        }


        public override void End(GameTime gameTime)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                generator.returnEnemy(enemies[i]);
            }
        }

        public override void Restart()
        {
            
            base.Restart();

            // Collected items feed the star rating in calculateStars.
            _collectedBonusItems = new List<BonusItem>();
            _movingOut = false;

            _cSpawner.RandomSeed = RandomSeed;
            _cSpawner.init();

            tutorialStep = 0;
            _lightBox.Reset();
            _bubbleLightBox.Reset();
            _bubbleLightBox.Position = new Vector2(600, 40);
            _lightBox.Texture = tutorialIntro;
            _bubbleLightBox.Texture = tutorialIntroBubble;
            

              
            rnd = new Random(RandomSeed);
            // One collectable per full 10 s of level length, so 95 s gives 9, spread over the
            // whole length in milliseconds below.
            _cSpawner.CollectablesAmountToBeSpawned = (int)LevelLength.TotalSeconds / 10;
            
            _cSpawner.RandomSeed = RandomSeed;
            _cSpawner.TimeframeToSpawnAllCollectables = (int)LevelLength.TotalMilliseconds;

            _totalGameTime = TimeSpan.Zero;
            if (Level == null)
            {
                speed = 0;
                speedTarget = 4;
                // Endless mode picks a fresh seed in 1000..30999, which the world and the
                // generator below are built from.
                RandomSeed = new Random().Next() % 30000 + 1000;
            }
            else
            {
                speed = 0;
            }

            died = false;
            world.position = 0;
            world.begin();
            world.buildWorld(RandomSeed);

            // Enemies go back to the generator before the list is cleared.
            for (int i = 0; i < enemies.Count; i++)
            {
                generator.returnEnemy(enemies[i]);
            }

            enemies.Clear();
            _bonusItems.Clear();
            lastSpawnPosition = -490;
            spawnDelay = 500;

            _worldColor = Color.White;

            flou.reset();

            TotalScore = 0;

            if (Tutorial)
            {
                // The tutorial starts Flou further right; Update walks it back to x 50 once the
                // world moves.
                flou.MoveFlou(500);
            }

            ShowReset = false;
            ShowPointScreen = false;
            Finished = false;

            _flouUfoPosition.X = 810;
            _finishing = false;
            generator.rnd = new Random(RandomSeed);
            generator.reset();

            // The tutorial waits for the intro card to be closed before anything moves.
            haltWorld = Tutorial;

            if (Tutorial)
                generator.createTutorialLevel();

            // In lefty mode the close button and Flou's start use other x positions, overriding
            // the 500 set above.
            if (Configuration.Current.IsLeftieModeSelected && Tutorial)
            {
                IntroCloseLightBoxButtonRect.X = 70;
                flou.MoveFlou(600);
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            _cSpawner = new CollectableSpawner();

            world = new World();
            world.Initialize(Graphics.GraphicsDevice);

            flou = new Flou();
            flou.Initialize(Graphics.GraphicsDevice);

            enemies = new List<Enemy>();
            generator = new MonsterGenerator();
            _bonusItems = new List<BonusItem>();

            tutorialIntro = Content.Load<Texture2D>("Tutorial//runner-tutorial-intro");
            tutorialBox = Content.Load<Texture2D>("Tutorial//runner-tutorial-box");
            tutorialPipes = Content.Load<Texture2D>("Tutorial//runner-tutorial-pipes");
            tutorialBarrel = Content.Load<Texture2D>("Tutorial//runner-tutorial-oilbarrel");
            tutorialTryitOutBubble = Content.Load<Texture2D>("Tutorial//runner-tutorial-tryitoutbubble");
            tutorialIntroBubble = Content.Load<Texture2D>("Tutorial//runner-tutorial-intro-speachbox");
            tutorialBonusItem = Content.Load<Texture2D>("Tutorial//runner-bonusitem");
            _lightBox = new Lightbox();
            _bubbleLightBox = new Lightbox();

            spriteBatch = new SpriteBatch(Graphics.GraphicsDevice);

            _flouUfo = Content.Load<Texture2D>("landedUfo");
            _backgroundSE = Content.Load<SoundEffect>("Music//flowstage");

            flou.LoadContent(Content);
            world.LoadContent(Content);
            generator.LoadContent(Content);

            _particleEngine = new ParticleEngine();
            Dictionary<ParticleEngine.Type, Texture2D> textures = new Dictionary<ParticleEngine.Type, Texture2D>();
            textures.Add(ParticleEngine.Type.DEFAULT, Content.Load<Texture2D>("touch-particle"));
            _particleEngine.initialize(textures);

            _renderTarget = new RenderTarget2D(Graphics.GraphicsDevice, 800, 480);
        }

        /// <summary>
        /// Stars run from 0 to 3. A death gives 0. In the tutorial, integer division gives 0 for
        /// zero or one item and 3 for two. Otherwise the collected share of spawned items is
        /// multiplied by 3 and truncated: 5 of 9 gives 1.67, so 1.
        /// </summary>
        int calculateStars()
        {
            if (died) return 0;
            else if (Tutorial)
            {
                return _collectedBonusItems.Count / 2 * 3;
            }
            else return (int)((float)_collectedBonusItems.Count / (float)_cSpawner.SpawnedCollectables * 3);
        }

        public override void Update(GameTime gameTime)
        {

            base.Update(gameTime);

            // Particles keep animating even while a reset or score screen pauses the rest of the
            // stage.
            _particleEngine.update();

            if (ShowReset || ShowPointScreen) return;

            _totalGameUpdateTime += gameTime.ElapsedGameTime;


            if (died)
            {
                flou.update(gameTime);
                // Death sequence: each update the world scrolls back 3 units and Flou moves
                // forward 3 until 200 units are undone, about 67 updates. Each colour channel dims
                // by 2 per update, from 255 to about 121.
                if (world.position + 200 > deathPos)
                {
                    world.position -= 3;
                    flou.flou.Location.X += 3;

                    _worldColor.B -= 2;
                    _worldColor.G -= 2;
                    _worldColor.R -= 2;
                }
                else
                {
                    // Endless runs go to the score screen, levels to the reset screen.
                    if (Level == null) ShowPointScreen = true;
                    else ShowReset = true;
                }
                world.update(gameTime);

            }
            else
            {
                // Runs once, guarded by _movingOut: records the pass and the stars, then leaves
                // for the story menu.
                if (Finished && !_movingOut)
                {
                    _movingOut = true;
                    Playerdata.Current.PassLevel(Level.Value, calculateStars());
                    Game.GotoStoryMainMenu();
                }
                if (!haltWorld)
                {
                    global::Flou.Storymode.Collectable c = _cSpawner.Spawn(gameTime, false, Level == null);

                    // The tutorial ignores the spawner and scripts two items, at 21 s in step 4
                    // and at 26 s in step 6; each advances the step, so each is created once.
                    if (Tutorial)
                    {
                        c = null;
                        if (tutorialStep == 4 && _totalGameTime.TotalMilliseconds >= 21000)
                        {
                            c = new global::Flou.Storymode.Collectable { TextureName = "vieteri" };
                            tutorialStep++;
                        }

                        if (_totalGameTime.TotalMilliseconds >= 26000 && tutorialStep == 6)
                        {
                            c = new global::Flou.Storymode.Collectable { TextureName = "mutteri" };
                            tutorialStep++;
                        }

                    }

                    if (c != null)
                    {

                        BonusItem bi = new BonusItem();
                        // Items enter just off the right edge at a y of 20..319. Position is set
                        // before Texture because the Texture setter builds the hit rectangle from
                        // it.
                        int posY = rnd.Next() % 300 + 20;
                        bi.Position = new Vector2(820, posY);
                        bi.origPosition = new Vector2(820, posY);
                        bi.Texture = Content.Load<Texture2D>(c.TextureName);

                        _bonusItems.Add(bi);
                    }

                    _totalGameTime += gameTime.ElapsedGameTime;

                }

                // Levels end by time; endless runs have no end.
                bool finishingLevel = Level != null && _totalGameTime >= LevelLength;

                if (Level == null)
                {
                    // Endless speed curve: 1.7^(t/20) plus speedTarget (4). At t = 60 s that is
                    // 4.91 + 4 ≈ 8.9. The curve passes 15 near t = 90 s, after which the target is
                    // 16.
                    double target = (Math.Pow(1.7, _totalGameTime.TotalSeconds / 20) + speedTarget);
                    if (target > 15) target = 16;
                    // Accelerates 0.06 per update below speed 4 and 0.02 above; once at or past
                    // the target, speed snaps to it.
                    if (target > speed)
                    {
                        if (speed < 4) speed += 0.04f;

                        speed += 0.02f;

                    }
                    else speed = (float)target; 
                }
                else
                {
                    // The level finish starts only when time is up and no enemy remains.
                    if (finishingLevel && enemies.Count == 0)
                    {
                        // First finish update: deathPos marks where the closing scroll starts,
                        // Flou smiles and leftover items are dropped.
                        if (!_finishing)
                        {
                            deathPos = world.position;
                            flou.currentState = Flou.STATES.SMILE;
                            for (int i = 0; i < enemies.Count; i++) generator.returnEnemy(enemies[i]);
                            enemies.Clear();
                            _bonusItems.Clear();
                        }
                        _finishing = true;

                        // Winds the world back 200 units as in the death sequence, moving Flou and
                        // the UFO with it. Afterwards Finished is set when Flou's animation
                        // reaches its second-last frame.
                        if (world.position + 200 > deathPos)
                        {
                            world.position -= 3;
                            flou.flou.Location.X += 3;
                            _flouUfoPosition.X += 3;
                        }
                        else if (flou.flou.CurrentFrame == flou.flou.FrameCount - 2)
                        {
                            Finished = true;
                        }
                        world.update(gameTime);

                        flou.update(gameTime);
                        // Skips scoring, input, enemies and spawning for the rest of the finish
                        // sequence.
                        return;
                    }

                    // Level speed rises by 0.2 per update toward speedTarget, then snaps to it.
                    if (speedTarget > speed)
                    {
                        speed += 0.2f;
                    }
                    else speed = speedTarget;
                }

                if (!haltWorld) world.position += speed;

                // Integer division: a speed of 5.5 adds 5/2 = 2 points per update, and speeds
                // below 2 add nothing.
                TotalScore += (int)speed / 2;
                world.update(gameTime);


                flou.position = world.position;
                flou.speed = speed;
                flou.update(gameTime);

                var col = TouchPanel.GetState();

                // Mirrors touch x about the 800-pixel width so lefty input matches the flipped
                // frame drawn in Draw.
                if (Configuration.Current.IsLeftieModeSelected)
                {
                    TouchLocation[] locations = new TouchLocation[col.Count];
                    int i = 0;
                    foreach (TouchLocation tl in col)
                    {
                        locations[i] = new TouchLocation(tl.Id, tl.State, new Vector2(800 - tl.Position.X, tl.Position.Y));
                        i++;
                    }
                    col = new TouchCollection(locations);
                }
                if (col.Count > 0)
                {
                    // Only the first touch draws the particle trail and can close the intro card.
                    var t = col[0];
                    if (_prev != null)
                        _particleEngine.spawn(t.Position, _prev.Value, 10, 3, 3, 10.0, -2, -2, 4, 4, ParticleEngine.Type.DEFAULT);
                    _prev = t.Position;
                    // Closing the intro card starts the world and moves the tutorial to step 1.
                    if (haltWorld && tutorialStep == 0 && IntroCloseLightBoxButtonRect.Contains(new Point((int)t.Position.X, (int)t.Position.Y)))
                    {
                        haltWorld = false;
                        _lightBox.Hide();
                        _bubbleLightBox.Hide();
                        tutorialStep++;
                    }
                }
                else
                {
                    _prev = null;
                }
                // Drains all pending gestures each update, so enemies see only this frame's
                // gestures.
                samples.Clear();

                while (TouchPanel.IsGestureAvailable)
                {
                    samples.Add(TouchPanel.ReadGesture());
                }

                // Gesture positions are mirrored the same way; deltas are kept as they are.
                if (Configuration.Current.IsLeftieModeSelected)
                {
                    List<GestureSample> l = new List<GestureSample>();
                    foreach (GestureSample gs in samples)
                    {
                        GestureSample n = new GestureSample(gs.GestureType, gs.Timestamp, new Vector2(800 - gs.Position.X, gs.Position.Y),
                            new Vector2(800 - gs.Position2.X, gs.Position2.Y),
                            gs.Delta, gs.Delta2);
                        l.Add(n);
                    }
                    samples.Clear();
                    samples.AddRange(l);
                }

                for (int i = 0; i < enemies.Count; i++)
                {
                    Enemy e = enemies[i];
                    if (!haltWorld)
                    {
                        e.Location.X -= speed;
                    }
                    // Tutorial: once an enemy of the current step's kind lies fully left of x 790,
                    // either it is already disarmed (canKill false) and the step advances, or the
                    // world halts and shows the card for that kind.
                    if (!haltWorld && Tutorial && e.Location.X + e.Width < 790)
                    {
                        if ((e is Box && tutorialStep == 1) || (e is GasPipe && tutorialStep == 2) || (e is OilBarrel && tutorialStep == 3))
                        {
                            if (!e.canKill())
                            {
                                tutorialStep++;
                            }
                            else
                            {
                                if (e is Box)
                                {
                                    _lightBox.Texture = tutorialBox;
                                }
                                else if (e is GasPipe)
                                {
                                    _lightBox.Texture = tutorialPipes;
                                }
                                else if (e is OilBarrel)
                                {
                                    _lightBox.Texture = tutorialBarrel;
                                }
                                _lightBox.Show();
                                _bubbleLightBox.Texture = tutorialTryitOutBubble;
                                _bubbleLightBox.ScaleOrigin = new Vector2(0, _bubbleLightBox.Texture.Height);
                                _bubbleLightBox.Show(TimeSpan.FromSeconds(1));
                                haltWorld = true;
                            }
                        }
                    }
                    // While halted in steps 0..4, disarming any enemy closes the cards, resumes
                    // the world and advances the step.
                    if (Tutorial && tutorialStep < 5 && haltWorld && !e.canKill())
                    {
                        _lightBox.Hide();
                        _bubbleLightBox.Hide();
                        haltWorld = false;
                        tutorialStep++;
                    }
                    // An enemy that is off the left edge or dead is returned, and i steps back so
                    // the next enemy is not skipped.
                    if (e.Location.X + e.Width < 0 || e.isDead())
                    {
                        generator.returnEnemy(e);
                        enemies.RemoveAt(i);
                        i--;
                    }
                    else
                    {

                        e.update(gameTime, col, samples);

                        // died latches: one killing enemy is enough, and later checks cannot clear
                        // it.
                        died = died || e.checkKill(flou);
                    }
                }

                // The UFO slides in with the world once no enemy remains or the last one has
                // passed x 300.
                if (finishingLevel)
                {
                    if (enemies.Count == 0 || (enemies.Count == 1 && enemies[0].Location.X + enemies[0].Width <= 300))
                    {
                        _flouUfoPosition.X -= speed;
                    }

                }

                for (int i = 0; i < _bonusItems.Count; i++)
                {
                    BonusItem c = _bonusItems[i];
                    if (!haltWorld)
                    {
                        // Only the rest position scrolls; BonusItem eases the item toward it
                        // unless the item is held.
                        c.origPosition.X -= speed;
                    }
                    // Tutorial step 5 halts the world with the bonus-item card once an item is
                    // left of x 760.
                    if (!haltWorld && Tutorial && c.Position.X < 760)
                    {
                        if (tutorialStep == 5)
                        {
                            _lightBox.Texture = tutorialBonusItem;
                            _lightBox.Show();
                            _bubbleLightBox.Texture = tutorialTryitOutBubble;
                            _bubbleLightBox.ScaleOrigin = new Vector2(0, _bubbleLightBox.Texture.Height);
                            _bubbleLightBox.Show(TimeSpan.FromSeconds(1));
                            haltWorld = true;
                        }
                    }
                    c.Update(gameTime, col, flou);
                    if (c.hit)
                    {
                        // A collected item bursts into particles, leaves the list, counts toward
                        // the stars and adds 100 points; i-- keeps the next item from being
                        // skipped.
                        _particleEngine.spawn(c.Position, c.Position, 80, 5, 5, 40.0, -3, -3, 6, 6, ParticleEngine.Type.DEFAULT);
                        _bonusItems.RemoveAt(i);
                        _collectedBonusItems.Add(c);
                        TotalScore += 100;
                        i--;
                        if (Tutorial && tutorialStep == 5)
                        {
                            _lightBox.Hide();
                            _bubbleLightBox.Hide();
                            haltWorld = false;
                            tutorialStep++;
                        }
                    }
                }

                // Spawns when the world has moved more than spawnDelay past lastSpawnPosition, but
                // not while a level is finishing.
                if (world.position - lastSpawnPosition > spawnDelay && !died && !finishingLevel)
                {
                    // The tutorial allows only one enemy at a time.
                    if (!Tutorial || enemies.Count == 0)
                    {
                        // lastSpawnPosition gets 0..99 of random slack, plus 150 for a gas pipe or
                        // 50 for an electric pole, which delays the next spawn. At position 1000
                        // with slack 40 and a gas pipe it becomes 1190, so the next spawn waits
                        // until the position passes 1690.
                        lastSpawnPosition = world.position + (rnd.Next() % 100);
                        Enemy e = generator.getNextEnemy();
                        if (e is GasPipe) lastSpawnPosition += 150;
                        if (e is ElectricPole) lastSpawnPosition += 50;
                        enemies.Add(e);
                        // New enemies start at the right edge of the viewport.
                        e.Location.X = Graphics.GraphicsDevice.Viewport.Width;
                    }
                }

                if (Tutorial)
                {
                    _lightBox.Update(gameTime);
                    _bubbleLightBox.Update(gameTime);
                    // The intro card and bubble appear 500 ms after the start, while still at step
                    // 0.
                    if (_totalGameUpdateTime.TotalMilliseconds >= 500 && tutorialStep == 0)
                    {

                        _lightBox.Show();

                        _bubbleLightBox.ScaleOrigin = new Vector2(0, _bubbleLightBox.Texture.Height);

                        _bubbleLightBox.Show(TimeSpan.FromSeconds(1));
                    }

                    // Flou walks left at 1.5 times the scroll speed until it reaches x 50.
                    if (flou.flou.Location.X > 50 && !haltWorld)
                    {
                        flou.MoveFlou(flou.flou.Location.X - speed * 1.5f);
                    }
                }

                // Death this update: deathPos is marked for the death sequence, Flou switches to
                // its dying state, and enemies and items are cleared. Endless runs also pass the
                // score to the score screen.
                if (died)
                {
                    deathPos = world.position;
                    flou.currentState = Flou.STATES.DIE;
                    for (int i = 0; i < enemies.Count; i++)
                    {
                        generator.returnEnemy(enemies[i]);
                    }
                    enemies.Clear();
                    _bonusItems.Clear();

                    if (Level == null)
                    {
                        _scoreScreen.TotalScore = TotalScore;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Everything is drawn into an 800×480 target first, so lefty mode can mirror the whole
            // frame at once.
            Graphics.GraphicsDevice.SetRenderTarget(_renderTarget);
            Graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            world.drawBackground(spriteBatch, gameTime, this._worldColor);
            // Poles, barrels and pipes go behind the UFO and Flou; boxes are drawn after Flou, in
            // front of it.
            for (int i = 0; i < enemies.Count; i++)
            {
                var e = enemies[i];
                if (e is ElectricPole || e is OilBarrel || e is GasPipe)
                    e.draw(spriteBatch, gameTime);
            }

            spriteBatch.Draw(_flouUfo, _flouUfoPosition, Color.White);
            flou.draw(spriteBatch, gameTime);

            for (int i = 0; i < enemies.Count; i++)
            {
                var e = enemies[i];
                if (e is Box)
                    e.draw(spriteBatch, gameTime);
            }
            world.drawForeground(spriteBatch, gameTime, this._worldColor);

            foreach (BonusItem c in _bonusItems)
            {
                c.Draw(spriteBatch);
            }
            if (Tutorial)
            {
                // Lightboxes get a horizontal flip in lefty mode, the same mode in which the whole
                // frame is mirrored below.
                SpriteEffects seffects = Configuration.Current.IsLeftieModeSelected ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                _lightBox.Draw(spriteBatch, gameTime, seffects);
                _bubbleLightBox.Draw(spriteBatch, gameTime, seffects);
            }
            spriteBatch.End();
            // Particles are drawn while the target is still set, so they are mirrored with the
            // frame.
            _particleEngine.draw(spriteBatch);

            Graphics.GraphicsDevice.SetRenderTarget(null);

            spriteBatch.Begin();
            if (Configuration.Current.IsLeftieModeSelected)
            {
                spriteBatch.Draw(_renderTarget, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            }
            else
            {
                spriteBatch.Draw(_renderTarget, Vector2.Zero, Color.White);
            }
            spriteBatch.End();

            // Reset and score screens are drawn after the target, directly to the screen and
            // unmirrored.
            if (ShowReset)
            {
                _resetScreen.Draw(spriteBatch, gameTime);
            }

            if (ShowPointScreen)
            {
                _scoreScreen.Draw(spriteBatch, gameTime);
            }
        }
    }
}
