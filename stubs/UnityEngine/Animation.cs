// Stand-in for UnityEngine's Animator, Animation and clips: parameters and the current state are kept, nothing is animated (no engine here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // A state entered by Play/CrossFade; its length is taken as 1 s (no clip data here).
        class State { public int shortHash, fullHash; public float enteredAt, startNormalized; }

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, State> states = new Dictionary<int, State>();

        public bool applyRootMotion { get; set; }

        // CRC-32 of the name: stable across runs.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char ch in name ?? "")
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out int v) ? v : 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;

        // A trigger is a bool that stays set until reset (no transitions here consume it).
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => bools[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => bools[id] = false;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int dot = stateName.LastIndexOf('.');
            int shortHash = StringToHash(dot < 0 ? stateName : stateName.Substring(dot + 1));
            int fullHash = StringToHash(dot < 0 ? "Base Layer." + stateName : stateName);
            Enter(layer < 0 ? 0 : layer, shortHash, fullHash, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer < 0 ? 0 : layer, stateNameHash, stateNameHash, normalizedTime);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTime);

        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(stateNameHash, layer, normalizedTime);

        void Enter(int layer, int shortHash, int fullHash, float normalizedTime)
        {
            states.TryGetValue(layer, out State cur);
            bool same = cur != null && (cur.shortHash == shortHash || cur.fullHash == fullHash);
            if (same && float.IsNegativeInfinity(normalizedTime)) return;
            states[layer] = new State
            {
                shortHash = shortHash, fullHash = fullHash, enteredAt = Time.time,
                startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!states.TryGetValue(layerIndex, out State s)) return new AnimatorStateInfo();
            return new AnimatorStateInfo(s.shortHash, s.fullHash, s.startNormalized + (Time.time - s.enteredAt));
        }
    }

    public struct AnimatorStateInfo
    {
        int shortHash, fullHash;
        float normalized;

        internal AnimatorStateInfo(int shortHash, int fullHash, float normalizedTime)
        {
            this.shortHash = shortHash; this.fullHash = fullHash; normalized = normalizedTime;
        }

        public float normalizedTime => normalized;
        public float length => 1f;
        public float speed => 1f;
        // No controller data here, so states carry no tag.
        public int tagHash => 0;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == tagHash;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationClip : Object
    {
        // Placeholder clips (no asset data) last 0 s.
        public float length { get; internal set; }
    }

    public class AnimationState
    {
        internal float startedAt;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length => clip != null ? clip.length : 0f;
    }

    // Legacy Animation: holds clips by name and plays one for its clip's length.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationState current;

        public AnimationClip clip { get; set; }

        public AnimationState this[string name] => name != null && states.TryGetValue(name, out AnimationState s) ? s : null;

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { name = newName, clip = clip };
        }

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            s.startedAt = Time.time;
            current = s;
            return true;
        }

        public void CrossFade(string animation) => Play(animation);

        public void Stop() => current = null;

        public bool isPlaying => current != null && IsPlaying(current.name);

        public bool IsPlaying(string name)
        {
            if (current == null || current.name != name) return false;
            if (Time.time - current.startedAt < current.length) return true;
            current = null;
            return false;
        }
    }
}
