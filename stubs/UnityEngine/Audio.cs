// Stand-in for Unity's AudioSource: nothing is heard; it keeps what it was told to play so a test can see it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Play plays clip for its length in real time (for ever when loop); PlayOneShot plays over it.
    /// Played lists every clip started here, oldest first (Play and PlayOneShot alike).
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] public readonly List<AudioClip> Played = new List<AudioClip>();
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time;

        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { m_Playing = false; }

        void Update()
        {
            if (!m_Playing || m_Paused) return;
            m_Time += Time.unscaledDeltaTime;
            float length = clip != null ? clip.length : 0f;
            if (m_Time < length) return;
            if (loop && length > 0) m_Time %= length;
            else { m_Playing = false; m_Time = 0f; }
        }

        public void Play()
        {
            if (clip == null) return;
            Played.Add(clip);
            m_Playing = true; m_Paused = false; m_Time = 0f;
        }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
        public void Pause() { m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Played.Add(clip); }
    }
}
