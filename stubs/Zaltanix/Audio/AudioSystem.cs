// Stand-in for Zaltanix.Core.Game.Audio (the maker's audio system): no sound; only per-category mutes are kept.
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Audio
{
    /// <summary>
    /// Keeps which categories are muted; nothing is heard, so playing, stopping and volumes do nothing.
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

        private readonly HashSet<ECategory> _muted = new HashSet<ECategory>();

        public void Play(string name, ECategory category = ECategory.SFX, float volume = 1f, EPlayMode mode = EPlayMode.Serie)
        {
        }

        /// <summary>The clip registered in Resources under the name, or null.</summary>
        public AudioClip FindClip(string name, ECategory category)
        {
            return Resources.Load<AudioClip>(name);
        }

        public void Stop(ECategory category)
        {
        }

        public void StopAll()
        {
        }

        public bool IsMute(ECategory category)
        {
            return _muted.Contains(category);
        }

        public void Mute(ECategory category)
        {
            _muted.Add(category);
        }

        public void Unmute(ECategory category)
        {
            _muted.Remove(category);
        }

        /// <summary>Moves the category's volume to the given value over duration seconds.</summary>
        public void SetVolume(ECategory category, float volume, float duration)
        {
        }

        /// <summary>Advances the volume fades.</summary>
        public void UpdateSystem(float deltaTime)
        {
        }
    }
}
