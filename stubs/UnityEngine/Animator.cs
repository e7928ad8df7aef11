// Stand-in for Unity's Animator and StateMachineBehaviour: no curves; a played state sends its clip's events as messages at their times.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One event of a clip: method is sent as a message time seconds after its state starts (state "" = any state),
    /// with intParameter when the method takes one (Unity's AnimationEvent.intParameter).</summary>
    [Serializable]
    public class ClipEvent
    {
        public float time;
        public string method = "";
        public string state = "";
        public int intParameter;
    }

    /// <summary>A state machine behaviour told when a state starts (state "" = every state).</summary>
    [Serializable]
    public class StateBehaviour
    {
        public string state = "";
        public StateMachineBehaviour behaviour;
    }

    /// <summary>
    /// Stands in for an Animator and its controller. A state plays when the Animator becomes enabled and active
    /// (defaultState) or on Play/CrossFade(name). Each state lasts length seconds (scaled time times speed), looping
    /// when loop; while it plays, its events are sent to the object's scripts (SendMessage) at their times, and at
    /// its start the behaviours for it get OnStateEnter. A view sets events, behaviours, defaultState, length, loop, and
    /// nextState: the state a state that does not loop goes on to when its length has played (a transition on exit time).
    /// </summary>
    public class Animator : Behaviour
    {
        public List<ClipEvent> events = new List<ClipEvent>();
        public List<StateBehaviour> behaviours = new List<StateBehaviour>();
        public string defaultState = "";
        public float length = 1f;
        public bool loop;
        public string nextState = "";
        [SerializeField] float m_Speed = 1f;

        [NonSerialized] string m_State;
        [NonSerialized] float m_Time, m_TotalTime;
        [NonSerialized] HashSet<ClipEvent> m_Sent = new HashSet<ClipEvent>();

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        void OnEnable() { Enter(defaultState); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { if (isActiveAndEnabled) Enter(stateName, normalizedTime * length); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State ?? defaultState, length, m_Speed, loop, length > 0 ? m_TotalTime / length : 0f);
        }

        void Enter(string state, float startTime = 0f)
        {
            m_State = state ?? "";
            m_Time = m_TotalTime = startTime;
            m_Sent = new HashSet<ClipEvent>();
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateBehaviour b in behaviours.ToArray())
                if (b != null && b.behaviour != null && (string.IsNullOrEmpty(b.state) || b.state == m_State))
                {
                    try { b.behaviour.OnStateEnter(this, info, 0); }
                    catch (Exception e) { Debug.LogException(e, this); }
                    if (!isActiveAndEnabled) return;
                }
            // A start time past an event does not send it.
            foreach (ClipEvent e in events) if (e != null && e.time < startTime) m_Sent.Add(e);
        }

        void Update()
        {
            if (m_State == null) return;
            float step = Time.deltaTime * m_Speed;
            m_TotalTime += step;
            m_Time += step;
            while (true)
            {
                float upTo = loop && length > 0 ? Mathf.Min(m_Time, length) : m_Time;
                HashSet<ClipEvent> sent = m_Sent;
                foreach (ClipEvent e in events.ToArray())
                {
                    if (e == null || m_Sent.Contains(e) || e.time > upTo) continue;
                    if (!string.IsNullOrEmpty(e.state) && e.state != m_State) continue;
                    m_Sent.Add(e);
                    gameObject.SendMessage(e.method, e.intParameter != 0 ? (object)e.intParameter : null, SendMessageOptions.RequireReceiver);
                    if (!isActiveAndEnabled || m_Sent != sent) return;   // turned off, or a state (re)started
                }
                if (!loop && !string.IsNullOrEmpty(nextState) && nextState != m_State && m_Time >= length) { Enter(nextState); return; }
                if (!(loop && length > 0 && m_Time >= length)) return;
                m_Time -= length;
                m_Sent.Clear();
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name, float length, float speed, bool loop, float normalizedTime)
        {
            m_Name = name; this.length = length; this.speed = speed; this.loop = loop; this.normalizedTime = normalizedTime;
        }
        public float length { get; }
        public float speed { get; }
        public bool loop { get; }
        public float normalizedTime { get; }
        public bool IsName(string name) { return m_Name == name; }
    }

    /// <summary>A script on an Animator's state (a data asset a view lists in Animator.behaviours).</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
