// Stand-in for Unity's ParticleSystem: no particles, only its playing state over time and the stop message.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    /// <summary>
    /// Plays for duration seconds of scaled time (looping repeats it); when a play ends or Stop is called,
    /// its stopAction runs: Callback sends OnParticleSystemStopped to the object's scripts (the stand-in's
    /// default, so a view need not set it), Disable deactivates the object, Destroy destroys it.
    /// Plays by itself when its object becomes active if playOnAwake.
    /// </summary>
    public class ParticleSystem : Behaviour
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public ParticleSystemStopAction stopAction = ParticleSystemStopAction.Callback;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;

        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public float time { get { return m_Time; } }
        public MainModule main { get { return new MainModule(this); } }

        /// <summary>Unity's module view: setting a value sets it on the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public bool loop { get { return m_System.loop; } set { m_System.loop = value; } }
            public float duration { get { return m_System.duration; } set { m_System.duration = value; } }
            public bool playOnAwake { get { return m_System.playOnAwake; } set { m_System.playOnAwake = value; } }
            public ParticleSystemStopAction stopAction { get { return m_System.stopAction; } set { m_System.stopAction = value; } }
        }

        void OnEnable() { if (playOnAwake) Begin(); }
        void OnDisable() { m_Playing = false; }

        void Update()
        {
            if (!m_Playing) return;
            m_Time += Time.deltaTime;
            if (m_Time < duration) return;
            if (loop && duration > 0) { m_Time %= duration; return; }
            End();
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.Begin();
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) if (ps.m_Playing) ps.End();
        }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) if (ps.m_Playing) return true;
            return false;
        }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        void Begin()
        {
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            m_Playing = true;
            m_Time = 0f;
        }

        void End()
        {
            m_Playing = false;
            m_Time = 0f;
            switch (stopAction)
            {
                case ParticleSystemStopAction.Callback: gameObject.SendMessage("OnParticleSystemStopped", SendMessageOptions.DontRequireReceiver); break;
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Destroy(gameObject); break;
            }
        }
    }
}
