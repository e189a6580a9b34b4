/*
 * Holds the fixed list of story-mode levels and turns a chosen Level into a playable game part.
 * The static constructor builds the list once, giving each level a game type, a length and a
 * random seed among other values, plus the ids of the levels that follow it. GenerateLevel picks a
 * generator by game type. Each generator copies the level's values onto one shared game object
 * from FlouGame and returns it, so generating a level reconfigures the same instance that any
 * earlier level of that type used.
 */
using System;
using System.Collections.Generic;

namespace Flou.Storymode
{
    public static class LevelProvider
    {
        private static IList<Level> _levels;

        static LevelProvider()
        {
            // Fixed seed, so every run of the game gives each level the same LevelRandomSeed.
            var rnd = new Random(164);

            #region PreGenerated Level data

            _levels = new List<Level>();
            // Each id is _levels.Count at the moment of adding, so ids equal list positions, which
            // GetLevel depends on. NextLevelIds link the levels into a path: level 0 leads to 1
            // and 2, and both branches meet again at 9.
            _levels.Add(new Level(0, GameType.Runner, TimeSpan.FromSeconds(40), rnd.Next(20000), true, 5) { NextLevelIds = new List<int> { 1, 2 } });
            _levels.Add(new Level(_levels.Count, GameType.Asteroid, TimeSpan.FromSeconds(30), rnd.Next(20000), true, 6) { NextLevelIds = new List<int> { 3 } });
            _levels.Add(new Level(_levels.Count, GameType.Build, TimeSpan.FromSeconds(40), rnd.Next(20000), true, 3) { NextLevelIds = new List<int> { 4 } });
            _levels.Add(new Level(_levels.Count, GameType.Build, TimeSpan.FromSeconds(70), rnd.Next(20000), false, 5) { NextLevelIds = new List<int> { 6 } });
            _levels.Add(new Level(_levels.Count, GameType.Runner, TimeSpan.FromSeconds(80), rnd.Next(20000), false, 5) { NextLevelIds = new List<int> { 5 } });
            _levels.Add(new Level(_levels.Count, GameType.Asteroid, TimeSpan.FromSeconds(50), rnd.Next(20000), false, 15) { NextLevelIds = new List<int> { 7 } });
            _levels.Add(new Level(_levels.Count, GameType.Runner, TimeSpan.FromSeconds(90), rnd.Next(20000), false, 8) { NextLevelIds= new List<int>{8} });
            _levels.Add(new Level(_levels.Count, GameType.Build, TimeSpan.FromSeconds(60), rnd.Next(20000), false, 10) { NextLevelIds = new List<int> { 9 } });
            _levels.Add(new Level(_levels.Count, GameType.Asteroid, TimeSpan.FromSeconds(70), rnd.Next(20000), false, 20) { NextLevelIds = new List<int> { 9 } });
            _levels.Add(new Level(_levels.Count, GameType.Runner, TimeSpan.FromSeconds(100), rnd.Next(20000), false, 10) { NextLevelIds = new List<int> { 10 } });
            _levels.Add(new Level(_levels.Count, GameType.Asteroid, TimeSpan.FromSeconds(80), rnd.Next(20000), false, 25) { NextLevelIds = new List<int> { 11 } });
            _levels.Add(new Level(_levels.Count, GameType.Build, TimeSpan.FromSeconds(90), rnd.Next(20000), false, 20) { NextLevelIds = new List<int> { 12 } });
            _levels.Add(new Level(_levels.Count, GameType.Asteroid, TimeSpan.FromSeconds(90), rnd.Next(20000), false, 35) { NextLevelIds = new List<int>(13) });
            new Level(_levels.Count, GameType.Runner, TimeSpan.FromSeconds(90), rnd.Next(200000), false, 10);

            #endregion
        }

        public static IList<Level> Levels
        {
            get
            {
                return _levels;
            }
        }

        /// <summary>
        /// Indexes the list directly, so an id outside 0 to Count-1 makes the list throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Level GetLevel(int id)
        {
            return _levels[id];
        }

        public static IGamepart GenerateLevel(Level selectedLevel)
        {
            switch (selectedLevel.Gametype)
            {
                case GameType.Runner:
                    return GenerateRunner(selectedLevel);
                case GameType.Asteroid:
                    return GenerateAsteroid(selectedLevel);
                case GameType.Build:
                    return GenerateThirdmode(selectedLevel);
            }
            // Reached only for a GameType value that none of the cases handle.
            throw new ArgumentOutOfRangeException();
        }

        private static IGamepart GenerateRunner(Level level)
        {
            // runnerGame is a shared instance, so every field set here overwrites what a previous
            // level left on it. Params[0] becomes the runner's speed target.
            var runner = FlouGame.runnerGame;
            runner.RandomSeed = level.LevelRandomSeed;
            runner.Collectables = level.Collectables;
            runner.Level = level.Id;
            runner.LevelLength = level.LevelLength;
            runner.Tutorial = level.Tutorial;
            runner.speedTarget = (int)level.Params[0];
            return runner;
        }

        private static IGamepart GenerateAsteroid(Level level)
        {
            var asteroid = FlouGame.asteroidGame;
            asteroid.AsteroidAmount = (int)level.Params[0];
            // The asteroid game takes the length as whole milliseconds, so 30 seconds becomes
            // 30000. SurvivalMode is switched off for story levels.
            asteroid.LevelLength = (int)level.LevelLength.TotalMilliseconds;
            asteroid.Collectables = level.Collectables;
            asteroid.RandomSeed = level.LevelRandomSeed;
            asteroid.LevelId = level.Id;
            asteroid.SurvivalMode = false;
            asteroid.Tutorial = level.Tutorial;
            asteroid.Level = level.Id;
            return asteroid;
        }

        private static IGamepart GenerateThirdmode(Level level)
        {
            var thirdmode = FlouGame.buildGame;
            thirdmode.Collectables = level.Collectables;
            thirdmode.RandomSeed = level.LevelRandomSeed;
            thirdmode.Level = level.Id;
            // InfinitePlay is cleared so a story level runs with a set Amount, which is taken from
            // Params[0].
            thirdmode.InfinitePlay = false;
            thirdmode.Amount = (int)level.Params[0];
            thirdmode.Tutorial = level.Tutorial;
            return thirdmode;
        }
    }
}
