// Stand-in for UnityEngine's audio components and UnityEngine.Audio's mixer: values and play state are kept, no sound is made (no engine here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Placeholder clips (no asset data) last 0 s.
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        // Play state is computed from the real-time clock: a non-looping source stops when its
        // clip has run out (at pitch speed), one-shots likewise.
        [System.NonSerialized] bool playing, paused;
        [System.NonSerialized] float playStart, offset, pausedTime, oneShotEnd = float.NegativeInfinity;
        float pitchValue = 1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        static float Now => Time.unscaledTime;
        float Length => clip != null ? clip.length : 0f;

        public float pitch
        {
            get => pitchValue;
            set { float t = Elapsed(); pitchValue = value; if (playing && !paused) { offset = t; playStart = Now; } }
        }

        float Elapsed() => paused ? pausedTime : offset + (Now - playStart) * pitchValue;

        public float time
        {
            get
            {
                if (!isPlaying && !paused) return 0f;
                float t = Mathf.Max(0f, Elapsed());
                return loop && Length > 0f ? t % Length : Mathf.Min(t, Length);
            }
            set { offset = value; pausedTime = value; playStart = Now; }
        }

        public bool isPlaying
        {
            get
            {
                if (playing && !paused && !loop && Elapsed() >= Length) playing = false;
                return (playing && !paused) || Now < oneShotEnd;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            playing = true; paused = false; offset = 0f;
            playStart = Now + delay;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShotEnd = Mathf.Max(oneShotEnd, Now + clip.length / Mathf.Max(pitchValue, 0.0001f));
        }

        public void Stop() { playing = false; paused = false; oneShotEnd = float.NegativeInfinity; }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedTime = Elapsed(); paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false; offset = pausedTime; playStart = Now;
        }

        /// <summary>
        /// Empty in this stub, so nothing is created; Unity spawns a temporary GameObject with an
        /// AudioSource that plays the clip and then destroys itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class AudioEchoFilter : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        internal AudioMixerSnapshot current;

        // The mixer asset's snapshot list is not here, so any named snapshot is taken to exist.
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out AudioMixerSnapshot s))
                snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>
        /// Switches at once and ignores timeToReach, unlike Unity, which blends the mixer toward
        /// the snapshot over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) => audioMixer.current = this;
    }
}
