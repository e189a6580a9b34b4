using Microsoft.Xna.Framework.Audio;

namespace Flou
{
    /// <summary>
    /// Plays the looping background music, one track at a time, and the sound effects, each only
    /// while the configuration allows it.
    /// </summary>
    public class SoundController
    {
        private static SoundController _controller;

        private SoundEffect _music;
        private SoundEffectInstance _musicInstance;

        public static SoundController Current
        {
            get
            {
                if (_controller == null)
                {
                    _controller = new SoundController();
                }
                return _controller;
            }
        }

        /// <summary>
        /// Replaces the track before it. The same track again keeps playing where it is.
        /// </summary>
        public void PlayBackgroundMusic(SoundEffect music)
        {
            if (music != _music)
            {
                if (_musicInstance != null)
                {
                    _musicInstance.Stop();
                    _musicInstance.Dispose();
                }
                _music = music;
                _musicInstance = music.CreateInstance();
                _musicInstance.IsLooped = true;
            }
            UpdateState();
        }

        /// <summary>
        /// Returns whether the effect was started.
        /// </summary>
        public bool PlayEffect(SoundEffect effect)
        {
            return Configuration.Current.SoundEffectsOn && effect.Play();
        }

        /// <summary>
        /// Stops the music while it is muted and plays it otherwise.
        /// </summary>
        public void UpdateState()
        {
            if (_musicInstance == null)
            {
                return;
            }

            if (Configuration.Current.IsMusicMuted)
            {
                _musicInstance.Stop();
            }
            else if (_musicInstance.State != SoundState.Playing)
            {
                _musicInstance.Play();
            }
        }
    }
}
