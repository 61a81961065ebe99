// Stand-in for Zaltanix.Core.Game.Audio (the maker's audio system): no sound; records what would play, mutes, volume fades.
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Audio
{
    /// <summary>
    /// Keeps per-category mute and volume (fading over time in UpdateSystem) and records the sounds
    /// that would play; nothing is heard.
    /// </summary>
    public class AudioSystem
    {
        public enum ECategory
        {
            MusicGlobal,
            SFX,
            SFXGameplay,
            SOUND,
            UI
        }

        public enum EPlayMode
        {
            /// <summary>Plays once.</summary>
            Serie,
            /// <summary>Plays until stopped.</summary>
            Loop
        }

        private class Fade
        {
            public float Target;
            public float Speed;
        }

        private readonly HashSet<ECategory> _muted = new HashSet<ECategory>();
        private readonly Dictionary<ECategory, float> _volumes = new Dictionary<ECategory, float>();
        private readonly Dictionary<ECategory, Fade> _fades = new Dictionary<ECategory, Fade>();
        private readonly Dictionary<ECategory, string> _playing = new Dictionary<ECategory, string>();
        private readonly List<string> _played = new List<string>();

        /// <summary>Names of every sound started while its category was not muted, in order.</summary>
        public IReadOnlyList<string> Played => _played;

        /// <summary>The sound last started in the category and not stopped since, or null.</summary>
        public string GetPlaying(ECategory category)
        {
            return _playing.TryGetValue(category, out var name) ? name : null;
        }

        public float GetVolume(ECategory category)
        {
            return _volumes.TryGetValue(category, out var volume) ? volume : 1f;
        }

        public void Play(string name, ECategory category = ECategory.SFX, float volume = 1f, EPlayMode mode = EPlayMode.Serie)
        {
            if (IsMute(category))
            {
                return;
            }
            _played.Add(name);
            _playing[category] = name;
        }

        /// <summary>The clip registered in Resources under the name, or null.</summary>
        public AudioClip FindClip(string name, ECategory category)
        {
            return Resources.Load<AudioClip>(name);
        }

        public void Stop(ECategory category)
        {
            _playing.Remove(category);
        }

        public void StopAll()
        {
            _playing.Clear();
        }

        public bool IsMute(ECategory category)
        {
            return _muted.Contains(category);
        }

        public void Mute(ECategory category)
        {
            _muted.Add(category);
            _playing.Remove(category);
        }

        public void Unmute(ECategory category)
        {
            _muted.Remove(category);
        }

        /// <summary>
        /// Moves the category's volume to the given value over duration seconds (at once if 0).
        /// </summary>
        public void SetVolume(ECategory category, float volume, float duration)
        {
            if (duration <= 0f)
            {
                _fades.Remove(category);
                _volumes[category] = volume;
                return;
            }
            _fades[category] = new Fade { Target = volume, Speed = Mathf.Abs(volume - GetVolume(category)) / duration };
        }

        /// <summary>Advances the volume fades.</summary>
        public void UpdateSystem(float deltaTime)
        {
            foreach (var pair in new List<KeyValuePair<ECategory, Fade>>(_fades))
            {
                float volume = Mathf.MoveTowards(GetVolume(pair.Key), pair.Value.Target, pair.Value.Speed * deltaTime);
                _volumes[pair.Key] = volume;
                if (volume == pair.Value.Target)
                {
                    _fades.Remove(pair.Key);
                }
            }
        }
    }
}
