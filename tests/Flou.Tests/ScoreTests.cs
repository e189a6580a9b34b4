/*
 * Plays score submission end to end: a mode reaches its score screen, a tap on the submit area
 * reads a name from console input, and the score is sent through MogadeConnection before the main
 * menu's highscore panel opens on that mode. Names carry a random suffix so entries left on the
 * shared boards by earlier runs never match the filters. Helpers poll frames with short sleeps
 * because the keyboard and the save answer come back on other threads, and they read the panel's
 * private _boards to see what it fetched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Flou.MainMenu;
using Flou.Mogade;
using Microsoft.Xna.Framework.GamerServices;
using Mogade;
using Xunit;

namespace Flou.Tests
{
    /// <summary>
    /// The score screen's submission through the keyboard and leaderboard stand-ins, and the main
    /// menu's leaderboard panel. They need the machine's network to be up, as the game does.
    /// </summary>
    public class ScoreTests
    {
        [Fact]
        public void LostSmashRoundSubmitsTheNameToTheSmashBoardAndTheMenuOpensIt()
        {
            // Eight hex digits of a new GUID make the name unique; the board is later filtered by
            // this prefix.
            var name = "Smash" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GameHarness.Run(h =>
            {
                h.Step(3);
                h.Tap(700, 100);
                // The round is left to end on its own; up to 1000 frames, about 33 s of game time
                // at the fixed step, are allowed before the assert.
                for (int i = 0; i < 1000 && !FlouGame.asteroidGame.ShowPointScreen; i++)
                    h.Step();
                Assert.True(FlouGame.asteroidGame.ShowPointScreen);

                // The typed name has 44 characters before the newline and the board should keep
                // its first 30; done waits for the StartMenu that follows a successful save.
                var highscore = Submit(h, name + "AndANameLongerThanThirtyLetters\n", () => Current(h) is StartMenu);
                Assert.IsType<StartMenu>(Current(h));
                Assert.True(highscore.IsVisible);
                Assert.Equal(GameType.Asteroid, GameHarness.Get<GameType>(highscore, "_mode"));
                var board = Board(h, highscore, GameType.Asteroid).Where(s => s.UserName.StartsWith(name)).ToList();
                Assert.Equal((name + "AndANameLongerThanThirtyLetters").Substring(0, 30), Assert.Single(board).UserName);
                // The stored points must equal what the round scored.
                Assert.Equal(FlouGame.asteroidGame.TotalScore, board[0].Points);
            });
        }

        [Fact]
        public void CancelledNameSubmitsNothingAndARefusedOneShowsTheErrorAndAllowsARetry()
        {
            var name = "Retry" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GameHarness.Run(h =>
            {
                h.Step(3);
                var build = ScoreScreenOf(h, FlouGame.buildGame, 600, 400, 345);
                var scoreScreen = GameHarness.Get<ScoreScreen>(build, "_scoreScreen");
                var count = Scores(MogadeConnection.BuildLeaderBoardKey).Count;

                // The end of input is a cancelled keyboard; an empty line a name the service refuses.
                Submit(h, "", () => !Guide.IsVisible);
                h.Step(3);
                Assert.False(GameHarness.Get<bool>(scoreScreen, "_isErrorMessageVisible"));
                Submit(h, "\n", () => GameHarness.Get<bool>(scoreScreen, "_isErrorMessageVisible"));
                h.Step(3);
                Assert.Same(build, Current(h));
                Assert.False(GameHarness.Get<bool>(scoreScreen, "_submittingHighscore"));
                // The count read before the two failed tries must be unchanged, so neither reached
                // the board.
                Assert.Equal(count, Scores(MogadeConnection.BuildLeaderBoardKey).Count);

                // The retry uses the same score screen, so success must also clear the error flag
                // set by the refused name.
                var highscore = Submit(h, name + "\n", () => Current(h) is StartMenu);
                Assert.Equal(GameType.Build, GameHarness.Get<GameType>(highscore, "_mode"));
                Assert.Contains(Board(h, highscore, GameType.Build), s => s.UserName == name && s.Points == 345);
                Assert.False(GameHarness.Get<bool>(scoreScreen, "_isErrorMessageVisible"));
            });
        }

        [Fact]
        public void PanelTabsSwitchBoardsListedBestFirstAndALeftTapHidesIt()
        {
            var name = "Tabs" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Scores go straight to the boards before the game starts, so the panel must fetch
            // them; the Runner tab is expected to read the Flow board.
            Save(MogadeConnection.FlowLeaderBoardKey, name + "Low", 10);
            Save(MogadeConnection.FlowLeaderBoardKey, name + "High", 30);
            Save(MogadeConnection.BuildLeaderBoardKey, name + "Build", 20);
            GameHarness.Run(h =>
            {
                h.Step(3);
                var highscore = Panel(h);
                h.Tap(750, 40);
                Assert.True(highscore.IsVisible);
                h.Tap(460, 450);
                Assert.Equal(GameType.Runner, GameHarness.Get<GameType>(highscore, "_mode"));
                // Best first: High with 30 points must precede Low with 10 once the list is cut to
                // this run's names.
                Assert.Equal(new[] { name + "High", name + "Low" },
                             Board(h, highscore, GameType.Runner).Select(s => s.UserName).Where(n => n.StartsWith(name)));
                h.Tap(730, 450);
                Assert.Equal(GameType.Build, GameHarness.Get<GameType>(highscore, "_mode"));
                Assert.Contains(Board(h, highscore, GameType.Build), s => s.UserName == name + "Build");
                // A tap on the left of the screen closes the panel.
                h.Tap(200, 300);
                Assert.False(highscore.IsVisible);
            });
        }

        private static IGamepart Current(GameHarness h)
        {
            return GameHarness.Get<IGamepart>(h.Game, "_currentGamepart");
        }

        /// <summary>
        /// Starts a mode by its menu icon and ends it on its score screen with the given points, as
        /// the mode does itself when the run is over.
        /// </summary>
        private static Gamepart ScoreScreenOf(GameHarness h, Gamepart part, int x, int y, int points)
        {
            h.Tap(x, y);
            h.Step(20);
            Assert.Same(part, Current(h));
            // Setting the score and the flag directly replaces playing a run; three frames let the
            // mode show its screen.
            part.TotalScore = points;
            part.ShowPointScreen = true;
            h.Step(3);
            return part;
        }

        /// <summary>
        /// Taps the submit area with the given console input and steps until done holds (the
        /// keyboard and the save answer on other threads); gives back the menu's panel.
        /// </summary>
        private static Highscore Submit(GameHarness h, string input, Func<bool> done)
        {
            // Console input is swapped for the given text because the name is read from it; the
            // finally puts the old reader back even when the assert fails.
            var before = Console.In;
            Console.SetIn(new StringReader(input));
            try
            {
                h.Tap(630, 280);
                // Up to 300 rounds of a 10 ms sleep and one frame, about three seconds of wall
                // time plus frame time, for the other threads to answer.
                for (int i = 0; i < 300 && !done(); i++)
                {
                    Thread.Sleep(10);
                    h.Step();
                }
                Assert.True(done());
            }
            finally
            {
                Console.SetIn(before);
            }
            return Panel(h);
        }

        private static Highscore Panel(GameHarness h)
        {
            // The panel belongs to the main menu, so it is found through StartMenu's _highscore
            // rather than the score screen.
            return GameHarness.Get<Highscore>(GameHarness.Get<StartMenu>(h.Game, "_mainMenu"), "_highscore");
        }

        /// <summary>
        /// The scores the panel has read for a mode, after a few frames for the read.
        /// </summary>
        private static IList<Score> Board(GameHarness h, Highscore highscore, GameType mode)
        {
            // Three frames give the panel time to store its read; _boards holds one list per
            // GameType, indexed by the enum's value.
            h.Step(3);
            var board = GameHarness.Get<IList<Score>[]>(highscore, "_boards")[(int)mode];
            Assert.NotNull(board);
            return board;
        }

        private static void Save(string board, string name, long points)
        {
            // Saves directly through the connection singleton, and the callback asserts the
            // service accepted the score.
            MogadeConnection.GetInstance().SaveScore(board, new Score { UserName = name, Points = points }, r => Assert.True(r.Success));
        }

        private static IList<Score> Scores(string board)
        {
            IList<Score> scores = null;
            // Gives back whatever the callback stored; callers read its Count at once.
            MogadeConnection.GetInstance().GetLeaderboard(board, r => scores = r.Data);
            return scores;
        }
    }
}
