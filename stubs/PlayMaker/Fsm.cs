// Stand-in for PlayMaker's state machine: states of actions, transitions by event, events, named variables.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        public string Name { get; }
        public FsmEvent(string name) { Name = name; }
        // Sent by a state once all of its actions have finished.
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");
    }

    public class FsmTransition
    {
        public string EventName;
        public string ToState;
    }

    public class FsmState
    {
        public string Name { get; }
        public Fsm Fsm { get; }
        public FsmStateAction[] Actions { get; }
        public List<FsmTransition> Transitions { get; } = new List<FsmTransition>();

        internal FsmState(Fsm fsm, string name, FsmStateAction[] actions)
        {
            Fsm = fsm; Name = name; Actions = actions;
            foreach (var action in actions)
            {
                action.Fsm = fsm;
                action.State = this;
                // Unset variable fields get an empty one, as the editor's serialization leaves them.
                foreach (var f in action.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if ((typeof(NamedVariable).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(FsmOwnerDefault))
                        && !f.FieldType.IsAbstract && f.GetValue(action) == null)
                        f.SetValue(action, Activator.CreateInstance(f.FieldType));
            }
        }

        public FsmState AddTransition(string eventName, string toState)
        {
            Transitions.Add(new FsmTransition { EventName = eventName, ToState = toState });
            return this;
        }
    }

    public class Fsm
    {
        const int MaxTransitionsAtOnce = 1000;

        readonly List<FsmState> states = new List<FsmState>();
        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();
        readonly Queue<FsmEvent> pending = new Queue<FsmEvent>();
        bool busy, finishedSent;
        int entries; // counts state entries, so a re-entered state is told apart

        public string Name = "FSM";
        // Defaults to the first state added.
        public string StartState;
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName => ActiveState != null ? ActiveState.Name : "";
        public FsmState[] States => states.ToArray();

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var state = new FsmState(this, name, actions);
            states.Add(state);
            if (StartState == null) StartState = name;
            return state;
        }

        public FsmState GetState(string name) => states.Find(s => s.Name == name);

        public void AddVariable(NamedVariable variable) { variables[variable.Name] = variable; }
        public FsmFloat GetFsmFloat(string name) => variables.TryGetValue(name, out var v) ? v as FsmFloat : null;

        public void Event(string eventName) { Event(new FsmEvent(eventName)); }

        // Takes the active state's transition for the event; an event it has none for is dropped.
        // Sent from inside an action, it waits until that action's OnEnter/OnUpdate round is done.
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent == null) return;
            pending.Enqueue(fsmEvent);
            if (!busy) Process();
        }

        public void Start()
        {
            Stop();
            Switch(GetState(StartState));
            Process();
        }

        // Leaves the active state (OnExit on its actions) and idles.
        public void Stop()
        {
            var state = ActiveState;
            ActiveState = null;
            pending.Clear();
            if (state == null) return;
            Guarded(() => { foreach (var a in state.Actions) a.OnExit(); });
        }

        public void Update()
        {
            var state = ActiveState;
            int entry = entries;
            if (state == null || busy) return;
            foreach (var action in state.Actions)
            {
                if (action.Finished) continue;
                Guarded(action.OnUpdate);
                Process();
                if (entries != entry || ActiveState != state) return;
            }
            // Actions may also finish from outside (event callbacks); their state finishes here then.
            if (!finishedSent && AllFinished(state))
            {
                finishedSent = true;
                Event(FsmEvent.Finished);
            }
        }

        static bool AllFinished(FsmState state) => Array.TrueForAll(state.Actions, a => a.Finished);

        void Process()
        {
            for (int taken = 0; pending.Count > 0 && !busy; )
            {
                var e = pending.Dequeue();
                var t = ActiveState?.Transitions.Find(x => x.EventName == e.Name);
                if (t == null) continue;
                if (++taken > MaxTransitionsAtOnce)
                {
                    Debug.LogError("FSM " + Name + ": endless transitions at state " + ActiveStateName + "; stopped.");
                    pending.Clear();
                    return;
                }
                var target = GetState(t.ToState);
                if (target == null) Debug.LogError("FSM " + Name + ": no state " + t.ToState);
                Switch(target);
            }
        }

        // Exit the active state, then enter the given one; events sent meanwhile are queued.
        void Switch(FsmState target)
        {
            Guarded(() =>
            {
                var old = ActiveState;
                if (old != null) foreach (var a in old.Actions) a.OnExit();
                pending.Clear(); // left over from the state just left
                ActiveState = target;
                int entry = ++entries;
                finishedSent = false;
                if (target == null) return;
                foreach (var a in target.Actions) a.Finished = false;
                foreach (var a in target.Actions)
                {
                    a.OnEnter();
                    if (entries != entry || ActiveState != target) return;
                }
                // Queued after any event the actions sent, so those win.
                if (AllFinished(target))
                {
                    finishedSent = true;
                    pending.Enqueue(FsmEvent.Finished);
                }
            });
        }

        void Guarded(Action step)
        {
            bool was = busy;
            busy = true;
            try { step(); }
            finally { busy = was; }
        }
    }
}
