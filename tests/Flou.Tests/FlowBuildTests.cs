/*
 * Plays the runner and build modes through GameHarness with scripted touches, and reads or sets
 * their private fields and methods by reflection. StartRunner and StartBuild tap the start menu
 * and check that the game switched to the shared game part. FirstEnemy restarts the runner until a
 * given kind of enemy comes first, and Draw turns a list of points into one finger's press, four
 * moves for each segment and a release. Outline moves the build mode's target shape into screen
 * coordinates so that a trace can follow it. The last two tests call the private distance and star
 * methods directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Flou.Buildgame;
using Flou.Storymode;
using FlouRunner;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Flou.Tests
{
    public class FlowBuildTests
    {
        [Fact]
        public void RunnerLeftAloneIsKilledAndTheScoreScreenShowsTheScore()
        {
            GameHarness.Run(h =>
            {
                var runner = StartRunner(h);
                // The 600-frame cap makes a run that never ends fail on the asserts that follow
                // instead of hanging.
                for (int f = 0; f < 600 && !runner.ShowPointScreen; f++)
                    h.Step();
                Assert.True(GameHarness.Get<bool>(runner, "died"));
                Assert.True(runner.ShowPointScreen);
                Assert.True(runner.TotalScore > 0);
                // With no touches the runner dies, and the score screen must show the same total
                // as the runner.
                Assert.Equal(runner.TotalScore, GameHarness.Get<ScoreScreen>(runner, "_scoreScreen").TotalScore);
            });
        }

        [Fact]
        public void BoxOpenedByAnUpwardFlickNoLongerKills()
        {
            GameHarness.Run(h =>
            {
                var runner = StartRunner(h);
                var box = FirstEnemy(h, runner, "Box");
                while (X(box) > 400)
                    h.Step();
                Assert.True(CanKill(box));
                // The flick starts 200 px to the right of the box at y 470, moves up to y 10 one
                // frame later and is released there.
                h.Touch(1, TouchLocationState.Pressed, new Vector2(X(box) + 200, 470));
                h.Step();
                h.Touch(1, TouchLocationState.Moved, new Vector2(X(box) + 200, 10));
                h.Touch(1, TouchLocationState.Released, new Vector2(X(box) + 200, 10));
                h.Step(3);
                Assert.False(CanKill(box));
                // A shut box kills once it is 100 px past the runner's left edge (x 45).
                while (X(box) > -150 && !GameHarness.Get<bool>(runner, "died"))
                    h.Step();
                Assert.False(GameHarness.Get<bool>(runner, "died"));
            });
        }

        [Fact]
        public void BarrelTappedUntilItBlowsLeavesOnceItsExplosionEnds()
        {
            GameHarness.Run(h =>
            {
                var runner = StartRunner(h);
                var barrel = FirstEnemy(h, runner, "OilBarrel");
                while (X(barrel) > 450)
                    h.Step();
                // The taps land 60 px to the right of the barrel at y 340 and go on for as long as
                // the barrel can still kill.
                while (CanKill(barrel))
                    h.Tap(X(barrel) + 60, 340);
                var boom = GameHarness.Get<Common.Animation.Animation>(barrel, "boom");
                // The test waits for the explosion's last frame and one step more. The barrel must
                // then have left the enemy list while still on screen at x > 0, so it went because
                // its explosion ended and not because it scrolled away.
                while (boom.CurrentFrame < boom.EndFrame)
                    h.Step();
                h.Step();
                Assert.False(GameHarness.Get<bool>(runner, "died"));
                Assert.True(X(barrel) > 0);
                Assert.DoesNotContain(barrel, GameHarness.Get<IList>(runner, "enemies").Cast<object>());
            });
        }

        [Fact]
        public void LeftHandedModeMirrorsTheTouchesOfTheRunner()
        {
            GameHarness.Run(h =>
            {
                Configuration.Current.IsLeftieModeSelected = true;
                var runner = StartRunner(h);
                h.Touch(1, TouchLocationState.Pressed, new Vector2(100, 300));
                h.Step();
                // The touch at x 100 is expected to be stored as 700, mirrored across the 800 px
                // screen: 800 − 100 = 700.
                Assert.Equal(new Vector2(700, 300), GameHarness.Get<Vector2?>(runner, "_prev"));
                // The release lets go of the finger, so no touch is left pressed when the test
                // ends.
                h.Touch(1, TouchLocationState.Released, new Vector2(100, 300));
                h.Step();
            });
        }

        [Fact]
        public void TraceAlongTheOutlineScoresAndSendsTheShapeOn()
        {
            GameHarness.Run(h =>
            {
                var build = StartBuild(h, out var belt, out var outline);
                Draw(h, outline);
                // An exact trace of the outline scores 1000, adds nothing to the gas meter and
                // marks the shape complete.
                Assert.Equal(1000, build.TotalScore);
                Assert.Equal(0f, GameHarness.Get<float>(build, "failCount"));
                Assert.True(GameHarness.Get<bool>(belt, "ShapeComplete"));

                // A touch while the finished shape rides away is no trace of it.
                while (GameHarness.Get<int>(build, "delay") > 0)
                    h.Step();
                Draw(h, new[] { new Vector2(500, 200), new Vector2(550, 250) });
                while (GameHarness.Get<bool>(belt, "ShapeComplete"))
                    h.Step();
                Assert.Equal(1000, build.TotalScore);
                // The score must stay 1000 after the stray stroke, and the belt's opened counter
                // must reach 2 once the finished shape has left.
                Assert.Equal(2, GameHarness.Get<int>(belt, "opened"));
            });
        }

        [Fact]
        public void ScribblesFillTheGasMeterUntilTheScoreScreen()
        {
            GameHarness.Run(h =>
            {
                var build = StartBuild(h, out var belt, out var outline);
                // A three-point scribble away from the outline adds 20 to failCount and starts
                // failTimer. Six scribbles in all would bring it to 120, and within 200 frames the
                // score screen must then show a score of 0.
                var scribble = new[] { new Vector2(100, 50), new Vector2(300, 60), new Vector2(150, 100) };
                Draw(h, scribble);
                Assert.Equal(20f, GameHarness.Get<float>(build, "failCount"));
                Assert.False(GameHarness.Get<bool>(belt, "ShapeComplete"));
                Assert.True(GameHarness.Get<int>(build, "failTimer") > 0);
                for (int i = 0; i < 5; i++)
                {
                    // Each scribble waits for delay to run out, so that the next one is taken as a
                    // trace.
                    while (GameHarness.Get<int>(build, "delay") > 0)
                        h.Step();
                    Draw(h, scribble);
                }
                for (int f = 0; f < 200 && !build.ShowPointScreen; f++)
                    h.Step();
                Assert.True(build.ShowPointScreen);
                Assert.Equal(0, build.TotalScore);
            });
        }

        [Fact]
        public void StoryBuildLevelBringsEachOfItsShapesBeforeItIsPassed()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                var level = LevelProvider.GetLevel(3);
                // Level 3 is built from its description and started directly in the third mode,
                // without the menu.
                h.Game.GotoGamePart(GameStage.Thirdmode, LevelProvider.GenerateLevel(level));
                var build = FlouGame.buildGame;
                var belt = GameHarness.Get<object>(build, "belt");
                int traced = 0;
                for (int f = 0; f < 4000 && !Playerdata.Current.PassedLevelIds.Contains(3); f++)
                {
                    h.Step();
                    // A shape is traced only when it is in position, not yet complete, and the
                    // mode's delay is over. The extra step before tracing matches the step
                    // StartBuild takes after ShapeInPosition.
                    if (GameHarness.Get<bool>(belt, "ShapeInPosition") && !GameHarness.Get<bool>(belt, "ShapeComplete") && GameHarness.Get<int>(build, "delay") == 0)
                    {
                        h.Step();
                        Draw(h, Outline(build));
                        traced++;
                    }
                }
                // The number of traces must equal the level's parameter, which for this mode is
                // its number of shapes, and level 3 must then be marked as passed.
                Assert.Equal((int)level.Params[0], traced);
                Assert.Contains(3, Playerdata.Current.PassedLevelIds);
            });
        }

        [Fact]
        public void DistanceOfAPointToASegmentIsToItsNearestPoint()
        {
            var build = new BuildGame();
            var distance = typeof(BuildGame).GetMethod("calculatePointToLineDistance", BindingFlags.Instance | BindingFlags.NonPublic);
            float Of(float x, float y, float x1, float y1, float x2, float y2)
            {
                return (float)distance.Invoke(build, new object[] { new Vector2(x, y), new Vector2(x1, y1), new Vector2(x2, y2) });
            }
            // (5, -3) lies above the middle of the segment, so its distance is 3. (13, 4) lies
            // beyond the end (10, 0): √(9 + 16) = 5. (-3, -4) lies before the start: √(9 + 16) =
            // 5. (0, 10) to the diagonal from (0, 0) to (10, 10) gives 10 / √2 ≈ 7.0711.
            Assert.Equal(3f, Of(5, -3, 0, 0, 10, 0), 3);
            Assert.Equal(5f, Of(13, 4, 0, 0, 10, 0), 3);
            Assert.Equal(5f, Of(-3, -4, 0, 0, 10, 0), 3);
            Assert.Equal(7.0711f, Of(0, 10, 0, 0, 10, 10), 3);
        }

        [Fact]
        public void StarsOfAStoryLevel()
        {
            var runner = new Runner();
            var stars = typeof(Runner).GetMethod("calculateStars", BindingFlags.Instance | BindingFlags.NonPublic);
            int RunnerStars(int collected, int spawned, bool died, bool tutorial)
            {
                var items = new List<BonusItem>();
                for (int i = 0; i < collected; i++)
                    items.Add(new BonusItem());
                Set(runner, "_collectedBonusItems", items);
                Set(runner, "_cSpawner", new CollectableSpawner { SpawnedCollectables = spawned });
                Set(runner, "died", died);
                runner.Tutorial = tutorial;
                return (int)stars.Invoke(runner, null);
            }
            // All 3 of 3 spawned items give 3 stars and 2 of 3 give 2, but a death gives 0. In a
            // tutorial with nothing spawned, 2 collected items give 3 stars and 1 gives 0.
            Assert.Equal(3, RunnerStars(3, 3, false, false));
            Assert.Equal(2, RunnerStars(2, 3, false, false));
            Assert.Equal(0, RunnerStars(3, 3, true, false));
            Assert.Equal(3, RunnerStars(2, 0, false, true));
            Assert.Equal(0, RunnerStars(1, 0, false, true));

            var build = new BuildGame();
            var buildStars = typeof(BuildGame).GetMethod("calculateStars", BindingFlags.Instance | BindingFlags.NonPublic);
            // The build mode's stars fall as failCount rises: below 23 gives 3, below 82 gives 2,
            // below 100 gives 1, and 100 or more gives 0.
            foreach (var (fails, expected) in new[] { (22.9f, 3), (23f, 2), (81.9f, 2), (82f, 1), (99.9f, 1), (100f, 0) })
            {
                Set(build, "failCount", fails);
                Assert.Equal(expected, (int)buildStars.Invoke(build, null));
            }
        }

        private static Runner StartRunner(GameHarness h)
        {
            // After three frames the menu is tapped at (600, 300), and 15 more frames give the
            // switch to the runner time to finish.
            h.Step(3);
            // Below the smash icon, whose area ends at y 240.
            h.Tap(600, 300);
            h.Step(15);
            Assert.Same(FlouGame.runnerGame, GameHarness.Get<IGamepart>(h.Game, "_currentGamepart"));
            return FlouGame.runnerGame;
        }

        /// <summary>
        /// The first enemy of a run is random; a reset draws again until it is of the kind asked.
        /// </summary>
        private static object FirstEnemy(GameHarness h, Runner runner, string kind)
        {
            var enemies = GameHarness.Get<IList>(runner, "enemies");
            // There are 40 tries before the test fails. Each restart steps the game until the new
            // run has its first enemy.
            for (int i = 0; i < 40; i++)
            {
                runner.Restart();
                while (enemies.Count == 0)
                    h.Step();
                if (enemies[0].GetType().Name == kind)
                    return enemies[0];
            }
            throw new Xunit.Sdk.XunitException("no " + kind + " came first in 40 runs");
        }

        private static BuildGame StartBuild(GameHarness h, out object belt, out List<Vector2> outline)
        {
            h.Step(3);
            // Below the flow icon, whose area ends at y 362.
            h.Tap(600, 420);
            // StartBuild also waits until the first shape is in position and steps once more
            // before it reads the outline.
            h.Step(15);
            var build = FlouGame.buildGame;
            Assert.Same(build, GameHarness.Get<IGamepart>(h.Game, "_currentGamepart"));
            belt = GameHarness.Get<object>(build, "belt");
            while (!GameHarness.Get<bool>(belt, "ShapeInPosition"))
                h.Step();
            h.Step();
            outline = Outline(build);
            return build;
        }

        /// <summary>
        /// The corners of the shape on the drawing board, back to the first.
        /// </summary>
        private static List<Vector2> Outline(BuildGame build)
        {
            var screen = GameHarness.Get<object>(build, "screen");
            // A shape corner lies at shapePosition − shapeOrigin + corner on the screen. Repeating
            // the first corner at the end closes the outline.
            var offset = GameHarness.Get<Vector2>(screen, "shapePosition") - GameHarness.Get<Vector2>(screen, "shapeOrigin");
            var outline = new List<Vector2>();
            foreach (var corner in GameHarness.Get<List<Vector2>>(build, "targetShape"))
                outline.Add(corner + offset);
            outline.Add(outline[0]);
            return outline;
        }

        /// <summary>
        /// One finger drawn through the points, four frames along each line between them.
        /// </summary>
        private static void Draw(GameHarness h, IList<Vector2> points)
        {
            // The press and each of the k/4 points along a segment get a step of their own. Two
            // steps after the release let the mode handle the finished stroke.
            h.Touch(1, TouchLocationState.Pressed, points[0]);
            h.Step();
            for (int i = 1; i < points.Count; i++)
            {
                for (int k = 1; k <= 4; k++)
                {
                    h.Touch(1, TouchLocationState.Moved, Vector2.Lerp(points[i - 1], points[i], k / 4f));
                    h.Step();
                }
            }
            h.Touch(1, TouchLocationState.Released, points[points.Count - 1]);
            h.Step(2);
        }

        private static float X(object enemy)
        {
            // Enemies are read through their public Location field and their public canKill
            // method, whatever their kind.
            return ((Vector2)enemy.GetType().GetField("Location").GetValue(enemy)).X;
        }

        private static bool CanKill(object enemy)
        {
            return (bool)enemy.GetType().GetMethod("canKill").Invoke(enemy, null);
        }

        private static void Set(object owner, string field, object value)
        {
            // Only private instance fields declared on the owner's own type are found here.
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
        }
    }
}
