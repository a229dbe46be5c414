// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip, AnimationEvent and their enums (Unity 4 legacy animation):
// keeps state; a clip plays for its length on the game clock (a blank clip has length 0); clip events are sent when reached.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public float length;
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public class AnimationState
    {
        internal Animation owner;
        internal float start;       // game time at which time was 0 (scaled by speed)
        bool m_enabled;
        float m_speed = 1f;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public int layer { get; set; }
        public float weight { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
        public float speed
        {
            get { return m_speed; }
            set { float t = time; m_speed = value; time = t; }
        }
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled) return;
                if (value) { m_enabled = true; time = pausedTime; Animation.Track(this); }
                else { pausedTime = time; m_enabled = false; }
            }
        }
        public float time
        {
            get { return m_enabled ? (Time.time - start) * m_speed : pausedTime; }
            set { pausedTime = value; start = m_speed == 0 ? Time.time : Time.time - value / m_speed; }
        }
        float pausedTime;
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        internal WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode; } }
        internal bool Playing
        {
            get
            {
                if (!m_enabled) return false;
                var w = Wrap;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
                return time < length;
            }
        }
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public List<AnimationClip> clips = new List<AnimationClip>();
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (states.TryGetValue(name, out s)) return s;
                AnimationClip c = clip != null && clip.name == name ? clip : clips.Find(x => x != null && x.name == name);
                // A name with no clip gets a new blank clip and state here, so the indexer never
                // returns null; Unity returns null for an unknown name.
                if (c == null) { c = new AnimationClip { name = name }; clips.Add(c); }
                s = new AnimationState { owner = this, name = name, clip = c, weight = 1f };
                states[name] = s;
                return s;
            }
        }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }
        /// <summary>
        /// Counts the states made so far, including ones the indexer created on lookup; Unity
        /// counts the clips assigned to the component.
        /// </summary>
        public int GetClipCount() { return states.Count; }
        public AnimationClip GetClip(string name) { return this[name].clip; }
        public void AddClip(AnimationClip c, string newName) { if (c != null) { states.Remove(newName); clips.Add(c); this[newName].clip = c; } }

        public bool isPlaying { get { foreach (var s in states.Values) if (s.Playing) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.Playing; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            var s = this[animation];
            foreach (var o in states.Values)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
            s.enabled = false;
            s.time = 0f;
            s.enabled = true;
            // Always true, since unknown names get a blank clip; Unity returns false when the
            // animation cannot be played.
            return true;
        }
        /// <summary>
        /// Crossfades switch at once with no blending and ignore fadeLength; Unity fades the
        /// weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue); }
        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        // Queued: starts when the clips playing now end (at once with PlayNow or when nothing plays).
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            // The named state itself is restarted and returned here; Unity's PlayQueued makes and
            // returns a duplicate state.
            var s = this[animation];
            float end = Time.time;
            if (queue == QueueMode.CompleteOthers)
                foreach (var o in states.Values)
                    if (o != s && o.Playing && o.Wrap != WrapMode.Loop && o.speed > 0) end = System.Math.Max(end, Time.time + (o.length - o.time) / o.speed);
            s.enabled = false;
            s.time = 0f;
            s.enabled = true;
            s.start = end;
            return s;
        }
        public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) { s.enabled = false; s.time = 0f; } }
        /// <summary>
        /// Does nothing; Unity writes the current state of the playing animations onto the objects.
        /// </summary>
        public void Sample() { }

        // ---- clip events: each enabled state is watched until it ends; events whose time is reached are sent to the object.
        class Watch { public AnimationState state; public float last = float.NegativeInfinity; public int cycle; }
        static readonly List<Watch> watches = new List<Watch>();
        internal static void Track(AnimationState s)
        {
            watches.RemoveAll(w => w.state == s);
            watches.Add(new Watch { state = s });
        }
        internal static void Tick()
        {
            foreach (var w in watches.ToArray())
            {
                var s = w.state;
                if (!s.owner || !s.enabled) { watches.Remove(w); continue; }
                float t = s.time, len = s.length;
                if (t < 0) continue;                       // queued, not started yet
                var wrap = s.Wrap;
                if (wrap != WrapMode.Loop && wrap != WrapMode.PingPong && wrap != WrapMode.ClampForever)
                {
                    if (t > len) t = len;
                    Fire(w, t);
                    if (t >= len) watches.Remove(w);
                }
                else if (len > 0)
                {
                    int cycle = (int)(t / len);
                    if (cycle != w.cycle) { Fire(w, len); w.last = float.NegativeInfinity; w.cycle = cycle; }
                    Fire(w, t - cycle * len);
                }
                else Fire(w, 0f);
            }
        }
        static void Fire(Watch w, float upTo)
        {
            var s = w.state;
            foreach (var e in s.clip.events.ToArray())
            {
                if (!(e.time > w.last && e.time <= upTo) || !s.owner || !s.owner.go.activeInHierarchy) continue;
                // One argument is picked in a fixed order (object, string, nonzero float, int);
                // Unity passes the parameter that matches the receiving function.
                object arg = e.objectReferenceParameter != null ? (object)e.objectReferenceParameter
                    : e.stringParameter != null ? (object)e.stringParameter : e.floatParameter != 0 ? (object)e.floatParameter : e.intParameter;
                Engine.Send(s.owner.go, e.functionName, arg);
            }
            w.last = upTo;
        }
        internal static void ResetAll() { watches.Clear(); }
    }
}
