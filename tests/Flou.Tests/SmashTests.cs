using System;
using System.Collections.Generic;
using System.Linq;
using Flou.AsteroidDefence;
using Flou.StoryMenu;
using Flou.Storymode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Flou.Tests
{
    public class SmashTests
    {
        private static readonly Vector2 Parked = new Vector2(-300, -300);

        /// <summary>
        /// Taps the smash icon and steps until the first asteroid flies in.
        /// </summary>
        private static IList<Asteroid> StartSurvival(GameHarness h)
        {
            h.Tap(700, 100);
            var asteroids = GameHarness.Get<IList<Asteroid>>(FlouGame.asteroidGame, "_asteroids");
            StepUntil(h, () => asteroids.Count > 0, 60);
            return asteroids;
        }

        private static void StepUntil(GameHarness h, Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                h.Step();
            }
            Assert.True(done());
        }

        /// <summary>
        /// Holds two fingers whose line crosses the diagonals of a rock at (100,100).
        /// </summary>
        private static void Laser(GameHarness h, TouchLocationState state)
        {
            h.Touch(1, state, new Vector2(80, 80));
            h.Touch(2, state, new Vector2(220, 220));
        }

        [Fact]
        public void SurvivalScoresLaserHitsAndCollectablesAndEndsInTheScoreScreen()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                // A story level started before (as the story map does) leaves its length behind.
                LevelProvider.GenerateLevel(LevelProvider.GetLevel(12));
                var asteroids = StartSurvival(h);
                var game = FlouGame.asteroidGame;
                var ship = GameHarness.Get<SpaceShip>(game, "_spaceShip");
                // One rock at a time, so none but the placed ones reach the ship.
                game.AsteroidAmount = 1;

                // The laser needs 300 ms on a rock: not yet after five frames, gone after ten.
                var rock = asteroids[0];
                rock.Reset(new Vector2(100, 100), Vector2.Zero);
                Laser(h, TouchLocationState.Pressed);
                h.Step(5);
                Assert.Contains(rock, asteroids);
                Assert.Equal(0, game.TotalScore);
                h.Step(5);
                Assert.DoesNotContain(rock, asteroids);
                Assert.Equal(61, game.TotalScore);
                Assert.Equal(5, ship.Health);
                Laser(h, TouchLocationState.Released);

                // The next rock flown into the ship.
                StepUntil(h, () => asteroids.Count > 0, 30);
                asteroids[0].Reset(new Vector2(300, 240), new Vector2(10, 0));
                h.Step(3);
                Assert.Equal(4, ship.Health);
                Assert.Equal(42, game.TotalScore);

                // A collectable comes within the first seconds; flown into the ship it heals.
                StepUntil(h, () =>
                {
                    foreach (var a in asteroids.Where(a => !a.IsCollectableItem))
                        a.Reset(Parked, Vector2.Zero);
                    return asteroids.Any(a => a.IsCollectableItem);
                }, 150);
                var collectable = asteroids.First(a => a.IsCollectableItem);
                collectable.Reset(new Vector2(300, 240), new Vector2(10, 0));
                h.Step(3);
                Assert.DoesNotContain(collectable, asteroids);
                Assert.Equal(5, ship.Health);
                Assert.Equal(242, game.TotalScore);
                Assert.False(game.ShowPointScreen);

                // Five rocks into the ship: the score screen shows the score.
                StepUntil(h, () =>
                {
                    foreach (var a in asteroids)
                        a.Reset(new Vector2(380, 230), Vector2.Zero);
                    return ship.Health == 0;
                }, 120);
                h.Step();
                Assert.Equal(147, game.TotalScore);
                Assert.True(game.ShowPointScreen);
                Assert.Equal(147, GameHarness.Get<ScoreScreen>(game, "_scoreScreen").TotalScore);
                StepUntil(h, () => game.Finished, 100);
                Assert.Same(game, GameHarness.Get<IGamepart>(h.Game, "_currentGamepart"));
            });
        }

        [Fact]
        public void StoryLevelOutOfTimeWithTheShipAlivePassesWithStars()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                var level = LevelProvider.GetLevel(1);
                var game = (AsteroidGame)LevelProvider.GenerateLevel(level);
                h.Game.GotoGamePart(GameStage.Asteroid, game);
                h.Step(30);
                // The tutorial holds the rocks until its close button is tapped.
                Assert.True(GameHarness.Get<Lightbox>(game, "_tutorialLightbox").IsVisible);
                h.Tap(730, 60);

                // Every rock that comes is held under the laser, the collectables fly in.
                var asteroids = GameHarness.Get<IList<Asteroid>>(game, "_asteroids");
                Laser(h, TouchLocationState.Pressed);
                StepUntil(h, () =>
                {
                    foreach (var a in asteroids.Where(a => !a.IsCollectableItem && a.Position != new Vector2(100, 100)))
                        a.Reset(new Vector2(100, 100), Vector2.Zero);
                    return GameHarness.Get<IGamepart>(h.Game, "_currentGamepart") is Menu;
                }, 1200);
                Laser(h, TouchLocationState.Released);

                Assert.Contains(1, Playerdata.Current.PassedLevelIds);
                Assert.Contains(3, Playerdata.Current.ActiveLevelIds);
                Assert.Equal(3, Playerdata.Current.Stars[1]);
            });
        }
    }
}
