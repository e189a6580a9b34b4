using System;
using System.Collections.Generic;

namespace Flou.Storymode
{
    /// <summary>
    /// One level of the story mode: the mode it plays, its length, seed and mode parameter.
    /// </summary>
    public class Level
    {
        public Level(int id, GameType gametype, TimeSpan levelLength, int levelRandomSeed, bool tutorial, params object[] parameters)
        {
            Id = id;
            Gametype = gametype;
            LevelLength = levelLength;
            LevelRandomSeed = levelRandomSeed;
            Tutorial = tutorial;
            Params = parameters;
            Collectables = new List<Collectable>();
        }

        public int Id { get; private set; }
        public GameType Gametype { get; private set; }
        public TimeSpan LevelLength { get; private set; }
        public int LevelRandomSeed { get; private set; }
        public bool Tutorial { get; private set; }

        /// <summary>
        /// The mode's parameter: the runner's target speed, the asteroid count or the number of shapes.
        /// </summary>
        public object[] Params { get; private set; }

        /// <summary>
        /// The levels unlocked by passing this one.
        /// </summary>
        public IList<int> NextLevelIds { get; set; }

        public IList<Collectable> Collectables { get; private set; }
    }
}
