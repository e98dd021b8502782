/*
 * Keeps one SoundEffectInstance per key name in a dictionary owned by a singleton GameComponent,
 * and plays, stops, pauses or resumes those instances by name. Initialize must run first, since
 * every static method reads the static instance and its dictionary; LoadSounds then fills the
 * dictionary from content under SFX/. The play and stop methods ignore unknown names, and the
 * indexer returns null for them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace PencilWars
{
    public class AudioManager : Microsoft.Xna.Framework.GameComponent
    {
        #region Singleton
        /// <summary>
        /// Set only by Initialize and null until then, so static calls made earlier throw a
        /// NullReferenceException.
        /// </summary>
        static AudioManager audioManager = null;
        public static AudioManager Instance
        {
            get
            {
                return audioManager;
            }
        }
        #endregion

        #region Fields
        private Dictionary<string, SoundEffectInstance> soundFX;
        /// <summary>
        /// Content folder prefix; LoadSound turns "Click1" into the asset name "SFX/Click1".
        /// </summary>
        private static readonly string path = "SFX/";
        #endregion

        #region Constructor
        private AudioManager(Game game)
            : base(game)
        {
        }
        #endregion

        #region Methods
        public static void Initialize(Game game)
        {
            audioManager = new AudioManager(game);
            audioManager.soundFX = new Dictionary<string, SoundEffectInstance>();
            game.Components.Add(audioManager);
        }

        /// <summary>
        /// Loads the asset and creates an instance on every call, but stores it only if the key is
        /// new, so a repeated name keeps its first sound.
        /// </summary>
        public static void LoadSound(string contentName, string name)
        {
            SoundEffect soundEffect = audioManager.Game.Content.Load<SoundEffect>(path + contentName);
            SoundEffectInstance soundEffectInstance = soundEffect.CreateInstance();

            if (!audioManager.soundFX.ContainsKey(name))
                audioManager.soundFX.Add(name, soundEffectInstance);
        }

        public static void LoadSounds()
        {
            //Load sounds into dictionary using appropriate keys
            LoadSound("Click1", "Click");
            // One asset under two keys gives each key its own instance, so Click and PowerupClick
            // can be played, stopped or looped separately.
            LoadSound("Click1", "PowerupClick");
            LoadSound("Accuracy", "Accuracy");
            LoadSound("Growth", "Size");
            LoadSound("Bounce", "Breakthrough");
            LoadSound("Drawpiece", "Draw");
            LoadSound("Laser1", "Laser1");
            LoadSound("Laser2", "Laser2");
            LoadSound("Laser3", "Laser3");
            LoadSound("Laser4", "Laser4");
            LoadSound("Laser5", "Laser5");
            LoadSound("Explosion1", "Explosion1");
            LoadSound("Explosion2", "Explosion2");
            LoadSound("Explosion3", "Explosion3");
            LoadSound("Explosion4", "Explosion4");
            LoadSound("Explosion5", "Explosion5");
            LoadSound("Explosion6", "Explosion6");
            LoadSound("Explosion7", "Explosion7");
        }

        /// <summary>
        /// Reads through the singleton field and gives null for an unknown name, so callers must
        /// check before using the result.
        /// </summary>
        public SoundEffectInstance this[string soundName]
        {
            get
            {
                if (audioManager.soundFX.ContainsKey(soundName))
                    return audioManager.soundFX[soundName];
                else return null;
            }
        }

        public static void PlaySound(string soundName)
        {
            if (audioManager.soundFX.ContainsKey(soundName))
                audioManager.soundFX[soundName].Play();
        }

        /// <summary>
        /// The loop flag stays set on the instance, so a later one-argument PlaySound repeats
        /// whatever loop setting was used last.
        /// </summary>
        public static void PlaySound(string soundName, bool isLooped)
        {
            if (audioManager.soundFX.ContainsKey(soundName))
            {
                if (audioManager.soundFX[soundName].IsLooped != isLooped)
                    audioManager.soundFX[soundName].IsLooped = isLooped;
                audioManager.soundFX[soundName].Play();
            }
        }

        public static void PlaySound(string soundName, bool isLooped, float volume)
        {
            if (audioManager.soundFX.ContainsKey(soundName))
            {
                if (audioManager.soundFX[soundName].IsLooped != isLooped)
                    audioManager.soundFX[soundName].IsLooped = isLooped;
                // Volume is set on every call and persists for later calls that pass no volume;
                // XNA expects a value from 0 to 1.
                audioManager.soundFX[soundName].Volume = volume;
                audioManager.soundFX[soundName].Play();
            }
        }

        public static void StopSound(string soundName)
        {
            if (audioManager.soundFX.ContainsKey(soundName))
                audioManager.soundFX[soundName].Stop();
        }

        public static void StopSounds()
        {
            foreach (SoundEffectInstance soundEffectInstance in audioManager.soundFX.Values)
            {
                if (soundEffectInstance.State != SoundState.Stopped)
                    soundEffectInstance.Stop();
            }
        }

        public static void PauseResumeSounds(bool resumeSounds)
        {
            // The state searched for is the opposite of the target, so resuming touches only
            // Paused instances and pausing only Playing ones. Example: PauseResumeSounds(false)
            // pauses a playing Laser1 and leaves a stopped Explosion1 stopped.
            SoundState soundState = resumeSounds ? SoundState.Paused : SoundState.Playing;

            foreach (SoundEffectInstance soundEffectInstance in audioManager.soundFX.Values)
            {
                if (soundEffectInstance.State == soundState)
                {
                    if (resumeSounds)
                        soundEffectInstance.Resume();
                    else soundEffectInstance.Pause();
                }
            }
        }

        /// <summary>
        /// base.Dispose runs in the finally block even if disposing an instance throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    //Make all the song in our nice little dictionary available to the Garbage Collector; good practice here
                    foreach (KeyValuePair<string, SoundEffectInstance> sound in soundFX)
                    {
                        sound.Value.Dispose();
                    }
                    soundFX.Clear();
                    soundFX = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
