/*
 * Drives the story map from the outside: each test starts a harness run, opens the map with a tap
 * on the main menu, then taps level nodes or finishes a level by hand, and reads private fields of
 * the game and map to check which part is current, which levels are unlocked, the stars and where
 * the figure stands. Current and Items read the two fields all the tests rely on. Some tests mark
 * level 0 as passed through Playerdata.Current before opening the map, so level 1 can be chosen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Flou.StoryMenu;
using Flou.Storymode;
using FlouRunner;
using Xunit;

namespace Flou.Tests
{
    public class StoryTests
    {
        /// <summary>
        /// Reads the game's private _currentGamepart field, so tests can tell the map and a level
        /// apart by type or identity.
        /// </summary>
        private static IGamepart Current(GameHarness h)
        {
            return GameHarness.Get<IGamepart>(h.Game, "_currentGamepart");
        }

        /// <summary>
        /// Returns the map's items, indexed by level id as the tests use them: Items()[1] is the
        /// node of level 1.
        /// </summary>
        private static List<MenuItem> Items()
        {
            return GameHarness.Get<List<MenuItem>>(FlouGame.Menu, "_menuItems");
        }

        /// <summary>
        /// Three frames let the main menu appear, the tap at (275, 315) opens the map, and twenty
        /// frames cover the change before the Menu type is asserted.
        /// </summary>
        private static void OpenMap(GameHarness h)
        {
            h.Step(3);
            h.Tap(275, 315);
            h.Step(20);
            Assert.IsType<Menu>(Current(h));
        }

        [Fact]
        public void PassingLevelZeroUnlocksLevelsOneAndTwoOnTheMapWithItsStars()
        {
            GameHarness.Run(h =>
            {
                OpenMap(h);
                // With no progress seeded, level 1 starts locked.
                Assert.True(Items()[1].IsDisabled);
                // The tap at (100, 240) hits level 0, which already holds the figure, so one tap
                // starts the runner game.
                h.Tap(100, 240);
                h.Step(20);
                var runner = FlouGame.runnerGame;
                Assert.Same(runner, Current(h));
                Assert.True(runner.Tutorial);
                // The tutorial's box, pipe and barrel are taken out of the queue, so no enemy is held twice.
                var generator = GameHarness.Get<object>(runner, "generator");
                var held = new List<object>();
                // Gathers the generator's queu and current lists and the runner's enemies.
                foreach (var list in new[] { GameHarness.Get<IList>(generator, "queu"), GameHarness.Get<IList>(generator, "current"), GameHarness.Get<IList>(runner, "enemies") })
                    held.AddRange(list.Cast<object>());
                // Six objects that are all distinct mean no enemy sits in two lists.
                Assert.Equal(6, held.Count);
                Assert.Equal(6, held.Distinct().Count());

                // Two bonus items collected in a tutorial earn three stars.
                var collected = GameHarness.Get<IList>(runner, "_collectedBonusItems");
                collected.Add(new BonusItem());
                collected.Add(new BonusItem());
                // Setting Finished ends the level without playing it; the next twenty frames carry
                // the game back to the map.
                runner.Finished = true;
                h.Step(20);

                Assert.IsType<Menu>(Current(h));
                var items = Items();
                // The star animation must have reached frame 3, matching the three stars.
                Assert.True(items[0].IsCompleted);
                Assert.Equal(3, items[0].stars);
                Assert.Equal(3, items[0].starAnimation.CurrentFrame);
                // Passing level 0 unlocks levels 1 and 2 only; level 3 stays locked and the figure
                // stays on level 0.
                foreach (var id in new[] { 1, 2 })
                {
                    Assert.False(items[id].IsDisabled);
                    Assert.True(items[id].IsActive);
                }
                Assert.True(items[3].IsDisabled);
                Assert.True(items[0].IsFlouPresent);
            });
        }

        [Fact]
        public void FirstTapMovesTheFigureAndASecondTapStartsTheLevel()
        {
            GameHarness.Run(h =>
            {
                Playerdata.Current.PassLevel(0, 1);
                OpenMap(h);
                // The first tap on level 1 only moves the figure there; the map stays current.
                h.Tap(300, 130);
                Assert.IsType<Menu>(Current(h));
                Assert.True(Items()[1].IsFlouPresent);
                Assert.False(Items()[0].IsFlouPresent);
                // A second tap on the node that now holds the figure starts the level.
                h.Tap(300, 130);
                h.Step(20);

                var level = LevelProvider.GetLevel(1);
                var game = FlouGame.asteroidGame;
                Assert.Same(game, Current(h));
                Assert.Equal(GameStage.Asteroid, GameHarness.Get<GameStage>(h.Game, "_currentStage"));
                // The asteroid game is set up from level 1's data: length 30000, the level's seed,
                // six rocks at a time, story mode and the tutorial on.
                Assert.Equal(30000, game.LevelLength);
                Assert.Equal(level.LevelRandomSeed, game.RandomSeed);
                Assert.Equal(6, game.AsteroidAmount);
                Assert.Equal(1, game.Level);
                Assert.False(game.SurvivalMode);
                Assert.True(game.Tutorial);
            });
        }

        [Fact]
        public void ATapOnALockedLevelStartsNothingAndLeavesTheFigure()
        {
            GameHarness.Run(h =>
            {
                Playerdata.Current.PassLevel(0, 1);
                OpenMap(h);
                // Level 1 tried and quit: the figure goes back to the current level 0.
                h.Tap(300, 130);
                h.Tap(300, 130);
                h.Step(20);
                // The back press and the tap at (245, 322) leave level 1 for the map.
                h.Back();
                h.Tap(245, 322);
                h.Step(20);
                Assert.IsType<Menu>(Current(h));
                Assert.True(Items()[0].IsFlouPresent);

                // A tap on a locked level changes neither the current part nor the figure.
                h.Tap(610, 140);
                h.Step(20);
                Assert.IsType<Menu>(Current(h));
                Assert.True(Items()[0].IsFlouPresent);
                Assert.False(Items()[1].IsFlouPresent);
                Assert.False(Items()[3].IsFlouPresent);

                // Level 0 holds the figure, so one tap starts it.
                h.Tap(100, 240);
                h.Step(20);
                Assert.Same(FlouGame.runnerGame, Current(h));
            });
        }

        [Fact]
        public void TheLastLevelPassesWithoutUnlockingALevelThatDoesNotExist()
        {
            GameHarness.Run(h =>
            {
                OpenMap(h);
                // The highest level id, so passing it has no next level to unlock.
                var last = LevelProvider.Levels.Count - 1;
                // Starts the last level directly through GotoGamePart instead of map taps.
                h.Game.GotoGamePart(GameStage.Asteroid, LevelProvider.GenerateLevel(LevelProvider.GetLevel(last)));
                h.Step(20);
                FlouGame.asteroidGame.Finished = true;
                h.Step(20);

                Assert.IsType<Menu>(Current(h));
                Assert.Contains(last, Playerdata.Current.PassedLevelIds);
                // No id past the end is unlocked, and the map keeps exactly one item per level.
                Assert.DoesNotContain(last + 1, Playerdata.Current.ActiveLevelIds);
                Assert.True(Items()[last].IsCompleted);
                Assert.Equal(LevelProvider.Levels.Count, Items().Count);
            });
        }
    }
}
