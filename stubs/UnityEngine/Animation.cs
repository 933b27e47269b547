// Stand-in for UnityEngine's Animator, Animation and clips: parameters and the current state are kept;
// an Animator given a controller plays it (states, transitions, state behaviours, clip events and
// curves, root motion), no pose is animated (no engine here).
using System;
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
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // With a controller: per layer the state playing and the seconds played in it (scaled by the speeds).
        class Playing { public AnimatorState state; public float time; }
        readonly Dictionary<int, Playing> playing = new Dictionary<int, Playing>();
        readonly HashSet<int> triggers = new HashSet<int>();
        readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> behaviours = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        AnimatorController Controller => runtimeAnimatorController as AnimatorController;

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

        // A trigger is a bool that stays set until reset or consumed by a transition taken on it.
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { bools[id] = true; triggers.Add(id); }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { bools[id] = false; triggers.Add(id); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (Controller != null) { PlayState(stateName, layer < 0 ? 0 : layer, normalizedTime); return; }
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

        // The engine's animation step, after the scripts' Update: per layer the state's clip runs on,
        // its events passed are sent, its curves set their parameters, its root motion moves the body,
        // then the first transition whose conditions hold (any state's first) is taken.
        internal void Step(float deltaTime)
        {
            var controller = Controller;
            if (controller == null) return;
            for (int i = 0; i < controller.layers.Count; i++)
            {
                var machine = controller.layers[i];
                if (!playing.TryGetValue(i, out Playing p))
                {
                    foreach (var kv in controller.floatDefaults) if (!floats.ContainsKey(StringToHash(kv.Key))) SetFloat(kv.Key, kv.Value);
                    Enter(i, machine.defaultState ?? machine.states[0], 0f);
                    continue;
                }
                float before = p.time;
                p.time += deltaTime * speed * p.state.Speed(this);
                SendEvents(p.state.motion, before, p.time);
                if (!playing.TryGetValue(i, out Playing now) || now != p) continue;   // an event changed the state
                SetCurves();
                if (applyRootMotion)
                    transform.position += transform.rotation * (p.state.velocity + new Vector3(Float(p.state.rootMotionX), 0, Float(p.state.rootMotionZ)))
                        * (deltaTime * speed);
                var taken = machine.anyStateTransitions.Find(t => (t.canTransitionToSelf || t.destinationState != p.state) && Holds(t, p))
                    ?? p.state.transitions.Find(t => Holds(t, p));
                if (taken == null) continue;
                foreach (var c in taken.conditions)
                    if (c.mode == AnimatorConditionMode.If && triggers.Contains(StringToHash(c.parameter))) ResetTrigger(c.parameter);
                Enter(i, taken.destinationState, 0f);
            }
        }

        // Disabled (its object deactivated, say) an Animator playing a controller starts over: its
        // parameters back to their defaults, the default state entered at its next step.
        void OnDisable()
        {
            if (Controller == null) return;
            playing.Clear();
            floats.Clear(); ints.Clear(); bools.Clear();
        }

        bool Holds(AnimatorStateTransition t, Playing p)
        {
            if (t.hasExitTime && p.time < t.exitTime * Length(p.state)) return false;
            if (!t.hasExitTime && t.conditions.Count == 0) return false;
            foreach (var c in t.conditions)
            {
                int id = StringToHash(c.parameter);
                float v = floats.ContainsKey(id) ? floats[id] : GetInteger(id);
                bool ok = c.mode switch
                {
                    AnimatorConditionMode.If => GetBool(id),
                    AnimatorConditionMode.IfNot => !GetBool(id),
                    AnimatorConditionMode.Greater => v > c.threshold,
                    AnimatorConditionMode.Less => v < c.threshold,
                    AnimatorConditionMode.Equals => v == c.threshold,
                    _ => v != c.threshold,
                };
                if (!ok) return false;
            }
            return true;
        }

        float Float(string name) => name == null ? 0f : GetFloat(name);

        static float Length(AnimatorState s) => s.motion != null && s.motion.length > 0 ? s.motion.length : 1f;

        AnimatorStateInfo Info(Playing p) => new AnimatorStateInfo(StringToHash(p.state.name), StringToHash("Base Layer." + p.state.name),
            p.time / Length(p.state), StringToHash(p.state.tag ?? ""), Length(p.state));

        // On a change the old state's behaviours get OnStateExit, the new one's OnStateEnter.
        void Enter(int layer, AnimatorState state, float normalizedTime)
        {
            if (playing.TryGetValue(layer, out Playing old)) Notify(old, layer, false);
            var p = playing[layer] = new Playing { state = state, time = normalizedTime * Length(state) };
            SetCurves();
            Notify(p, layer, true);
        }

        void Notify(Playing p, int layer, bool enter)
        {
            var info = Info(p);
            foreach (var shared in p.state.behaviours)
            {
                // Each Animator plays its own copies of the controller's behaviours.
                if (!behaviours.TryGetValue(shared, out var b)) behaviours[shared] = b = Instantiate(shared);
                try { if (enter) b.OnStateEnter(this, info, layer); else b.OnStateExit(this, info, layer); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void PlayState(string stateName, int layer, float normalizedTime)
        {
            string name = stateName.Substring(stateName.LastIndexOf('.') + 1);
            var state = Controller.layers[layer].states.Find(s => s.name == name);
            if (state != null) Enter(layer, state, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        // Events whose time falls in [from, to) of the clip's run (every loop of a looping clip),
        // sent by name to the object's scripts.
        void SendEvents(AnimationClip clip, float from, float to)
        {
            if (clip == null || clip.events.Length == 0) return;
            float len = clip.length > 0 ? clip.length : 1f;
            for (int n = clip.isLooping ? (int)(Mathf.Max(from, 0) / len) : 0; n <= (clip.isLooping ? (int)(to / len) : 0); n++)
                foreach (var e in clip.events)
                {
                    float t = n * len + e.time;
                    if (t >= from && t < to && this != null && gameObject.live)
                        EngineHost.Send(gameObject, e.functionName, (object)e.objectReferenceParameter ?? (e.intParameter != 0 ? e.intParameter : null));
                }
        }

        // Every parameter some clip of the controller has a curve for follows the current states'
        // curves, and is 0 where their clips have none.
        void SetCurves()
        {
            foreach (string name in Controller.CurveParameters()) floats[StringToHash(name)] = 0f;
            foreach (var p in playing.Values)
            {
                var clip = p.state.motion;
                if (clip == null) continue;
                float len = clip.length > 0 ? clip.length : 1f;
                float t = clip.isLooping ? Mathf.Repeat(p.time, len) : Mathf.Min(p.time, len);
                foreach (var kv in clip.curves) floats[StringToHash(kv.Key)] = kv.Value.Evaluate(t);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (playing.TryGetValue(layerIndex, out Playing p)) return Info(p);
            if (!states.TryGetValue(layerIndex, out State s)) return new AnimatorStateInfo();
            return new AnimatorStateInfo(s.shortHash, s.fullHash, s.startNormalized + (Time.time - s.enteredAt));
        }
    }

    public struct AnimatorStateInfo
    {
        int shortHash, fullHash, tag;
        float normalized, len;

        internal AnimatorStateInfo(int shortHash, int fullHash, float normalizedTime, int tagHash = 0, float length = 1f)
        {
            this.shortHash = shortHash; this.fullHash = fullHash; normalized = normalizedTime; tag = tagHash; len = length;
        }

        public float normalizedTime => normalized;
        public int shortNameHash => shortHash;
        public float length => len;
        public float speed => 1f;
        // A state played without a controller carries no tag.
        public int tagHash => tag;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == tagHash;
    }

    public class RuntimeAnimatorController : Object { }

    // What a controller asset holds (UnityEditor.Animations' AnimatorController): per layer a state
    // machine of states, each with its clip, tag, behaviours and transitions.
    public class AnimatorController : RuntimeAnimatorController
    {
        public List<AnimatorStateMachine> layers = new List<AnimatorStateMachine>();
        public Dictionary<string, float> floatDefaults = new Dictionary<string, float>();   // parameters' starting values other than 0
        List<string> curveParameters;
        internal List<string> CurveParameters()
        {
            if (curveParameters != null) return curveParameters;
            var names = new HashSet<string>();
            foreach (var m in layers) foreach (var s in m.states) if (s.motion != null) names.UnionWith(s.motion.curves.Keys);
            return curveParameters = new List<string>(names);
        }
    }

    public class AnimatorStateMachine
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();
        public AnimatorState defaultState;
    }

    public class AnimatorState
    {
        public string name, tag;
        public AnimationClip motion;
        public float speed = 1f;
        public string speedParameter;                // a float parameter multiplying the speed, if any
        public Vector3 velocity;                      // the clip's root velocity (m/s, local), plus
        public string rootMotionX, rootMotionZ;       // the float parameters giving a blend's root velocity
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
        internal float Speed(Animator a) => speed * (speedParameter != null ? a.GetFloat(speedParameter) : 1f);
    }

    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public class AnimatorStateTransition
    {
        public AnimatorState destinationState;
        public List<AnimatorCondition> conditions = new List<AnimatorCondition>();
        public bool hasExitTime;
        public float exitTime = 1f;                   // normalized time of the source state
        public bool canTransitionToSelf = true;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationClip : Object
    {
        // Placeholder clips (no asset data) last 0 s unless the controller's data gives a length.
        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        // Curves of the Animator's float parameters, by parameter name (seconds into the clip).
        internal readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => curves[propertyName] = curve;
    }

    // A clip event: at `time` seconds the method is sent to the animated object's components, with
    // the object or int argument where the method takes one.
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public Object objectReferenceParameter;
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
