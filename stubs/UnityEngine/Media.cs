// Stand-in for Unity: Sprite, AudioClip, AudioSource (no sound, only its playing state), ParticleSystem (state only),
// and Animation with AnimationClip and AnimationEvent (clip time, events sent as messages, no curves).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        private Sprite() { }

        /// <summary>A blank named placeholder for the art.</summary>
        public static Sprite Placeholder(string name) { return new Sprite { name = name }; }
    }

    public class AudioClip : Object
    {
        private AudioClip() { }

        public float length { get; private set; }

        /// <summary>A silent named placeholder lasting length seconds.</summary>
        public static AudioClip Placeholder(string name, float length = 1f) { return new AudioClip { name = name, length = length }; }
    }

    /// <summary>Plays nothing; isPlaying holds from Play until the clip's length has passed (or Stop), for ever when looped.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        /// <summary>Does nothing on a disabled or inactive source, as in Unity.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled) return;
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }

        internal override void EngineDisable() { playing = false; }
    }

    /// <summary>Only the playing state: Pause keeps the particles visible but frozen.</summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;

        public void Play() { playing = true; paused = false; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length { get; set; } = 1f;

        public AnimationEvent[] events { get { return eventList.ToArray(); } }

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            eventList.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    /// <summary>
    /// Plays its clip over time: events are sent as messages to the object when the clip time passes them, Play
    /// continues a clip that is still playing, Rewind goes back to the start, isPlaying is false once the end is
    /// reached. With playAutomatically the clip plays on enable/activation. Time stands while disabled.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        [NonSerialized] private bool playing;
        [NonSerialized] private float clipTime;
        [NonSerialized] private int version;

        public bool isPlaying { get { return playing; } }

        public bool Play()
        {
            if (clip == null) return false;
            if (!playing)
            {
                playing = true;
                clipTime = 0f;
                version++;
            }
            return true;
        }

        public void Rewind()
        {
            clipTime = 0f;
            version++;
        }

        internal override void EngineEnable() { if (playAutomatically) Play(); }

        /// <summary>Frame loop: moves the clip time on, sending the events in [old time, new time), the end included.</summary>
        internal void advance(float dt)
        {
            if (!playing || clip == null) return;
            float from = clipTime, to = clipTime + dt;
            bool end = to >= clip.length;
            if (end) to = clip.length;
            clipTime = to;
            int startVersion = version;
            foreach (AnimationEvent e in clip.events)
            {
                if (e.time < from || e.time > to || (e.time == to && !end)) continue;
                gameObject.SendMessage(e.functionName);
                if (version != startVersion || m_Destroyed) return;
            }
            if (end) playing = false;
        }
    }
}
