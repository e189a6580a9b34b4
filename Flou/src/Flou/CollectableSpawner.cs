/*
 * Hands out collectables over time for a level: init seeds the generator and clears the counters,
 * then each Spawn call adds the frame's elapsed time and returns a new Collectable once enough
 * time has passed, or null otherwise. In finite mode the wait for the next one is the timeframe
 * divided by the collectables still owed. In infinite mode the spawner never runs out and
 * stretches its own timeframe after each attempt.
 */
using System;
using Microsoft.Xna.Framework;
using Flou.Storymode;
namespace Flou
{
    public class CollectableSpawner
    {
        private Random _r;
        private TimeSpan _elapsedTime;
        private int _spawnedCollectables;

        public CollectableSpawner()
        {
            
        }

        /// <summary>
        /// Must run before Spawn, because Spawn uses _r. The same RandomSeed always gives the same
        /// sequence of texture picks.
        /// </summary>
        public void init()
        {
            _r = new Random(RandomSeed);
            _spawnedCollectables = 0;
            SpawnedCollectables = 0;
            _elapsedTime = new TimeSpan();
        }

        public int     TimeframeToSpawnAllCollectables { get; set; }
        public int     CollectablesAmountToBeSpawned   { get; set; }
        public int     RandomSeed                      { get; set; }
        public int     SpawnedCollectables             { get; set; }

        public Collectable Spawn(GameTime gameTime)
        {
            return Spawn(gameTime, false, false);
        }

        public Collectable Spawn(GameTime gameTime, bool forceSpawn, bool infiniteMode)
        {
            Collectable spawnedCollectable = null;

            if (gameTime!=null)
                _elapsedTime += gameTime.ElapsedGameTime;

            int CollectablesLeftToBeSpawned = CollectablesAmountToBeSpawned - _spawnedCollectables;

            // Infinite mode acts as if three are always left, so the threshold is a third of the
            // timeframe. A timeframe of 10000 gives 3333 ms; each attempt then adds 30000, so the
            // next threshold is 13333 ms.
            if (TimeframeToSpawnAllCollectables == 0 && infiniteMode) TimeframeToSpawnAllCollectables = 10000;
            if(infiniteMode) CollectablesLeftToBeSpawned = 3;

            if (CollectablesLeftToBeSpawned > 0)
            {
                // _elapsedTime is never reset, so the threshold rises as fewer remain. A timeframe
                // of 10000 with 5 wanted gives spawns at 2000, 2500, 3333, 5000 and 10000 ms in
                // total. Integer division; a timeframe of 0 spawns on every call.
                if (forceSpawn || _elapsedTime.TotalMilliseconds >= (TimeframeToSpawnAllCollectables / CollectablesLeftToBeSpawned))
                {
                    if(infiniteMode)
                    {
                        TimeframeToSpawnAllCollectables += 30000;
                        _spawnedCollectables = 0;
                    }
                    // Next(4) returns 0 to 3. A 0 matches no case, so about one eligible call in
                    // four returns null without counting, and the next call tries again.
                    switch (_r.Next(4))
                    {
                        case 1:
                            spawnedCollectable = new Collectable { TextureName = "mutteri" };
                            break;
                        case 2:
                            spawnedCollectable = new Collectable { TextureName = "ruuvi" };
                            break;
                        case 3:
                            spawnedCollectable = new Collectable { TextureName = "vieteri" };
                            break;
                    }
                    if (spawnedCollectable != null)
                    {
                        _spawnedCollectables++;
                        SpawnedCollectables += 1;
                    }

                }
            }

            return spawnedCollectable;
        }

    }
}
