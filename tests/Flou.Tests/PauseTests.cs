/*
 * Drives one fresh game per test through GameHarness.Run to check Back, the pause menu,
 * deactivation and saving on exit. Each test taps screen points, steps frames, then reads private
 * state such as _currentGamepart, _isPaused and the pause menu through GameHarness.Get. A Tap
 * itself runs three frames, so an assert right after a tap sees the game three frames on. The last
 * test runs two games in a row, the second with keepSavedData, so what the first stored is what
 * the second loads.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using Flou.MainMenu;
using Flou.StoryMenu;
using Xunit;

namespace Flou.Tests
{
    public class PauseTests
    {
        private static IGamepart Current(GameHarness h)
        {
            // Reads FlouGame's private _currentGamepart, which the asserts check by type or by
            // identity to see where a tap or Back has led.
            return GameHarness.Get<IGamepart>(h.Game, "_currentGamepart");
        }

        private static TimeSpan SmashTime()
        {
            // The asteroid round's elapsed time, which the pause asserts use to tell a frozen
            // clock from a running one.
            return GameHarness.Get<TimeSpan>(FlouGame.asteroidGame, "_totalElapsedTime");
        }

        private static void StartSmash(GameHarness h)
        {
            // Callers go on to assert on FlouGame.asteroidGame, so the tap and the twenty frames
            // after it must have brought that round up.
            h.Step(3);
            h.Tap(700, 100);
            h.Step(20);
        }

        [Fact]
        public void BackPausesTheModeAndThePauseMenuContinuesResetsAndQuits()
        {
            GameHarness.Run(h =>
            {
                StartSmash(h);
                var game = FlouGame.asteroidGame;
                h.Back();
                // Taken after Back so the ten frames that follow can be checked to leave the clock
                // exactly where it stopped.
                var frozen = SmashTime();
                h.Step(10);
                Assert.True(game.Paused);
                Assert.Equal(frozen, SmashTime());
                Assert.True(GameHarness.Get<PauseMenu>(h.Game, "_pauseMenu").IsVisible);

                // Continue resumes where the round was.
                h.Tap(267, 190);
                Assert.False(game.Paused);
                // Tap runs three frames; at the harness's fixed 33 ms step that is about 0.1 s,
                // inside the 0.2 s the range allows above the frozen time.
                Assert.InRange(SmashTime(), frozen, frozen + TimeSpan.FromSeconds(0.2));
                h.Step(20);
                Assert.False(GameHarness.Get<PauseMenu>(h.Game, "_pauseMenu").IsVisible);

                // Back pauses and a second Back unpauses.
                h.Back();
                Assert.True(game.Paused);
                h.Back();
                Assert.False(game.Paused);

                // Reset restarts the round, unpaused.
                h.Step(10);
                h.Back();
                h.Tap(310, 255);
                Assert.False(game.Paused);
                // The old round had run well over 30 frames, about a second; a restarted one has
                // only the tap's frames, under 0.2 s.
                Assert.True(SmashTime() < TimeSpan.FromSeconds(0.2));

                // Quit outside story mode goes to the main menu.
                h.Back();
                h.Tap(245, 322);
                h.Step(20);
                Assert.IsType<StartMenu>(Current(h));
                Assert.Equal(GameStage.MainMenu, GameHarness.Get<GameStage>(h.Game, "_currentStage"));
            });
        }

        [Fact]
        public void QuitInStoryModeGoesToTheMapAndBackOnTheMapToTheMainMenu()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                // The two taps lead into a story level whose part is FlouGame.runnerGame, as the
                // assert after them confirms.
                h.Tap(275, 315);
                h.Step(20);
                h.Tap(100, 240);
                h.Step(20);
                Assert.Same(FlouGame.runnerGame, Current(h));
                h.Back();
                Assert.True(FlouGame.runnerGame.Paused);
                h.Tap(245, 322);
                h.Step(20);
                // In story mode Quit lands on the story map's Menu, not the StartMenu, and the
                // game-wide _isPaused flag is cleared with it.
                Assert.IsType<Menu>(Current(h));
                Assert.False(GameHarness.Get<bool>(h.Game, "_isPaused"));

                h.Back();
                h.Step(20);
                Assert.IsType<StartMenu>(Current(h));
                Assert.False(h.Game.IsStoryModeActive);
            });
        }

        [Fact]
        public void DeactivationPausesAModeButNotAMenu()
        {
            GameHarness.Run(h =>
            {
                // OnDeactivated is not public, so it is called through reflection with the sender
                // and empty event arguments.
                var deactivate = typeof(FlouGame).GetMethod("OnDeactivated", BindingFlags.Instance | BindingFlags.NonPublic);
                h.Step(3);
                deactivate.Invoke(h.Game, new object[] { h.Game, EventArgs.Empty });
                h.Step();
                Assert.False(GameHarness.Get<bool>(h.Game, "_isPaused"));
                h.Tap(275, 315);
                h.Step(20);
                deactivate.Invoke(h.Game, new object[] { h.Game, EventArgs.Empty });
                h.Step();
                // After the first tap the game is still not in a mode, so deactivation again
                // leaves it unpaused.
                Assert.False(GameHarness.Get<bool>(h.Game, "_isPaused"));

                // Back returns to the main menu and the next tap starts the asteroid round, where
                // deactivation must pause both the round and the game.
                h.Back();
                h.Step(20);
                h.Tap(700, 100);
                h.Step(20);
                deactivate.Invoke(h.Game, new object[] { h.Game, EventArgs.Empty });
                h.Step();
                Assert.True(FlouGame.asteroidGame.Paused);
                Assert.True(GameHarness.Get<bool>(h.Game, "_isPaused"));
            });
        }

        [Fact]
        public void BackOnTheMainMenuExitsAndSavesProgressAndSettings()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                // Progress and a setting change, then Back on the main menu exits; two more frames
                // let the exit write the stars key to isolated storage.
                Playerdata.Current.PassLevel(0, 2);
                Configuration.Current.IsLeftieModeSelected = true;
                h.Back();
                h.Step(2);
                Assert.True(IsolatedStorageSettings.ApplicationSettings.Contains("starsKey"));
            });
            // Each Run clears the singletons, so this second game, keeping stored data, reads
            // progress and settings back from storage.
            GameHarness.Run(h =>
            {
                h.Step(3);
                Assert.Contains(2, Playerdata.Current.ActiveLevelIds);
                Assert.Equal(2, Playerdata.Current.Stars[0]);
                Assert.True(Configuration.Current.IsLeftieModeSelected);
            }, keepSavedData: true);
        }
    }
}
