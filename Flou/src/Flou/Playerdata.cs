/*
 * Keeps a player's level progress in one shared Playerdata instance and moves it to and from the
 * application's isolated-storage settings. Current creates that instance on first access. Load and
 * Save are static and act on it, while PassLevel and ClearData act on the instance they are called
 * on. Load fills each value whose key exists and leaves the others as they are. Save writes all
 * four back.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

using Flou.Storymode;

namespace Flou
{
    /// <summary>
    ///  Klasse zum Laden der Daten.
    /// </summary>
    public class Playerdata
    {
        #region konstanten...
        /// <summary>
        /// Settings keys under which Save writes each value and Load reads it back; renaming one
        /// means data stored under the old key is no longer loaded.
        /// </summary>
        private const string PassedLevelsKey = "passedLevelsKey";
        private const string ActiveLevelsKey = "activeLevelsKey";
        private const string StarsKey = "starsKey";
        private const string CurrentLevelKey = "CurrentLevelKey";

        /// <summary>
        /// Backing field for Current; it stays null until Current is first read.
        /// </summary>
        private static Playerdata _data;
        #endregion

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public Playerdata()
        {
            // Starts with empty lists so that PassLevel can add to them even when Load found no
            // stored keys.
            PassedLevelIds = new List<int>();
            ActiveLevelIds = new List<int>();
            Stars = new List<int>();
        }
        
        /// <summary>
        /// Aktuelle Daten.
        /// </summary>
        public static Playerdata Current
        {
            get
            {
                if (_data == null)
                {
                    _data = new Playerdata();
                }
                return _data;
            }
        }
        #region properties...
        /// <summary>
        /// Gibt die IDs der abgeschlossenen Level.
        /// </summary>
        public IList<int> PassedLevelIds { get; set; }
        /// <summary>
        /// Gibt die IDs der verfügbaren Level.
        /// </summary>
        public IList<int> ActiveLevelIds { get; set; }
        /// <summary>
        /// Gibt die Anzahl der gewonnenen Sterne je Level.
        /// </summary>
        public IList<int> Stars { get; set; }
       
        /// <summary>
        /// Gibt die akutelle Level-ID an.
        /// </summary>
        public int CurrentLevelId { get; set; }
        #endregion

        /// <summary>
        /// Läd die Daten neu.
        /// </summary>
        public static void Load()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains(PassedLevelsKey))
            {
                // Copies the stored list into a new List<int>, so later Adds go into that new
                // list.
                Current.PassedLevelIds = new List<int>((IList<int>)IsolatedStorageSettings.ApplicationSettings[PassedLevelsKey]);
            }

            if (IsolatedStorageSettings.ApplicationSettings.Contains(ActiveLevelsKey))
            {
                Current.ActiveLevelIds = new List<int>((IList<int>)IsolatedStorageSettings.ApplicationSettings[ActiveLevelsKey]);
            }

            if (IsolatedStorageSettings.ApplicationSettings.Contains(StarsKey))
            {
                Current.Stars = new List<int>((IList<int>)IsolatedStorageSettings.ApplicationSettings[StarsKey]);
            }

            if(IsolatedStorageSettings.ApplicationSettings.Contains(CurrentLevelKey))
            {
                Current.CurrentLevelId = (int)IsolatedStorageSettings.ApplicationSettings[CurrentLevelKey];
            }
        }

        /// <summary>
        /// Speichert die Daten.
        /// </summary>
        public static void Save()
        {
                IsolatedStorageSettings.ApplicationSettings[ActiveLevelsKey] = Current.ActiveLevelIds;
                IsolatedStorageSettings.ApplicationSettings[PassedLevelsKey] = Current.PassedLevelIds;
                IsolatedStorageSettings.ApplicationSettings[StarsKey] = Current.Stars;
                IsolatedStorageSettings.ApplicationSettings[CurrentLevelKey] = Current.CurrentLevelId;
        }

        /// <summary>
        ///  Setzt ein Level als gelöst.
        /// </summary>
        /// <param name="levelId">Level-ID</param>
        /// <param name="stars">Anzahl Sterne</param>
        public void PassLevel(int levelId, int stars)
        {

            var level = LevelProvider.GetLevel(levelId);
           
            // Stars is indexed by level Id, so it is padded with zeros up to that index; with 2
            // entries and Id 4, three zeros are added, giving 5.
            while(Stars.Count <= level.Id)
            {
                Stars.Add(0);
            }
            // Keeps the best result, so replaying a level with fewer stars leaves its stored count
            // unchanged.
            if(Stars[level.Id]<stars)
                Stars[level.Id] = stars;
           
            // A level without follow-ups has null NextLevelIds; ids that are already active are
            // not added twice.
            if(level.NextLevelIds != null)
            foreach (var id in level.NextLevelIds)
                if (!ActiveLevelIds.Contains(id))
                    ActiveLevelIds.Add(id);

            if (!PassedLevelIds.Contains(levelId))
                PassedLevelIds.Add(levelId);

            CurrentLevelId = levelId;
        }

        /// <summary>
        /// Löscht die Daten.
        /// </summary>
        public void ClearData()
        {
            // Removes every entry in the application settings, not only these four keys, then
            // resets the in-memory values to empty lists and level 0.
            IsolatedStorageSettings.ApplicationSettings.Clear();
            ActiveLevelIds.Clear();
            PassedLevelIds.Clear();
            Stars.Clear();
            CurrentLevelId = 0;
        }
    }
}
