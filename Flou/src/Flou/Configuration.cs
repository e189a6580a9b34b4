/*
 * Holds the player's settings in one shared instance made on first use through Current. Load
 * copies each stored flag from the isolated storage application settings into that instance, and
 * Save writes all three flags back into the settings dictionary. A key missing from storage keeps
 * the current value, so a first run has music on, effects on and leftie mode off. Because the mute
 * flag goes through its setter, loading or changing it stops or restarts the music at once.
 */
using System.IO.IsolatedStorage;

namespace Flou
{
    /// <summary>
    /// The player's settings, kept in the application settings next to Playerdata.
    /// </summary>
    public class Configuration
    {
        private const string MusicMutedKey = "musicMutedKey";
        private const string SoundEffectsOnKey = "soundEffectsOnKey";
        private const string LeftieModeKey = "leftieModeKey";

        private static Configuration _configuration;

        private bool _isMusicMuted;

        /// <summary>
        /// Only SoundEffectsOn needs setting here, since the other two flags start false.
        /// </summary>
        public Configuration()
        {
            SoundEffectsOn = true;
        }

        public static Configuration Current
        {
            get
            {
                if (_configuration == null)
                {
                    _configuration = new Configuration();
                }
                return _configuration;
            }
        }

        /// <summary>
        /// A change stops or resumes the playing music at once.
        /// </summary>
        public bool IsMusicMuted
        {
            get { return _isMusicMuted; }
            set
            {
                // The field is set before UpdateState runs, because UpdateState reads the flag
                // back through Current.
                _isMusicMuted = value;
                SoundController.Current.UpdateState();
            }
        }

        public bool SoundEffectsOn { get; set; }

        public bool IsLeftieModeSelected { get; set; }

        public static void Load()
        {
            // The cast assumes the stored value is a bool.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(MusicMutedKey))
            {
                // This goes through the setter, so a stored muted flag also stops music that is
                // already playing.
                Current.IsMusicMuted = (bool)IsolatedStorageSettings.ApplicationSettings[MusicMutedKey];
            }

            if (IsolatedStorageSettings.ApplicationSettings.Contains(SoundEffectsOnKey))
            {
                Current.SoundEffectsOn = (bool)IsolatedStorageSettings.ApplicationSettings[SoundEffectsOnKey];
            }

            if (IsolatedStorageSettings.ApplicationSettings.Contains(LeftieModeKey))
            {
                Current.IsLeftieModeSelected = (bool)IsolatedStorageSettings.ApplicationSettings[LeftieModeKey];
            }
        }

        public static void Save()
        {
            IsolatedStorageSettings.ApplicationSettings[MusicMutedKey] = Current.IsMusicMuted;
            IsolatedStorageSettings.ApplicationSettings[SoundEffectsOnKey] = Current.SoundEffectsOn;
            IsolatedStorageSettings.ApplicationSettings[LeftieModeKey] = Current.IsLeftieModeSelected;
        }
    }
}
