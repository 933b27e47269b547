// Stand-in for UnityEngine's MonoBehaviour coroutines and Invoke, and the yield instructions: a scheduler EngineHost steps each frame (no engine here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // What it waits for: the phase it resumes in, and the frame/time/instruction it needs.
        internal MonoBehaviour.Phase phase;
        int frame;
        double until;
        bool realtime;
        object wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string method)
        {
            this.owner = owner; this.root = root; this.method = method;
            stack.Push(root);
        }

        // Runs until the next yield; a yielded IEnumerator runs nested and the parent goes on when it ends.
        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0) { done = true; MonoBehaviour.ResumeWaiters(this); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator ie && !(y is CustomYieldInstruction)) { stack.Push(ie); continue; }
                SetWait(y);
                return;
            }
        }

        void SetWait(object y)
        {
            frame = Time.frameCount;
            wait = y;
            phase = y is WaitForEndOfFrame ? MonoBehaviour.Phase.EndOfFrame
                  : y is WaitForFixedUpdate ? MonoBehaviour.Phase.Fixed : MonoBehaviour.Phase.Update;
            realtime = y is WaitForSecondsRealtime;
            until = y is WaitForSeconds ws ? Time.now + ws.seconds : y is WaitForSecondsRealtime wr ? Time.unow + wr.seconds : 0;
        }

        internal bool WaitsFor(Coroutine c) => wait == c;
        internal bool Ready(MonoBehaviour.Phase p)
        {
            if (p != phase) return false;
            switch (wait)
            {
                case WaitForEndOfFrame _: case WaitForFixedUpdate _: return true;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
            }
            if (frame >= Time.frameCount) return false;
            return until <= (realtime ? Time.unow : Time.now);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        sealed class Pending { public MonoBehaviour owner; public string method; public double due; public int frame; }
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Pending> invokes = new List<Pending>();

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Begin(EngineHost.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator, methodName);
        }
        Coroutine Begin(IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (!gameObject.live || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, method);
            routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines) if (c.owner == this && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in routines) if (c.owner == this) c.done = true; }

        public void Invoke(string methodName, float time)
            => invokes.Add(new Pending { owner = this, method = methodName, due = Time.now + time, frame = Time.frameCount });

        public static void print(object message) => Debug.Log(message);

        internal void CancelAll()
        {
            StopAllCoroutines();
            invokes.RemoveAll(i => i.owner == this);
        }

        // Resumes the coroutines (and, after Update, the Invokes) that are due in this phase of the frame.
        internal static void Resume(Phase p)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null) { c.done = true; continue; }
                if (c.Ready(p)) c.Step();
            }
            routines.RemoveAll(c => c.done);
            if (p != Phase.Update) return;
            foreach (var i in invokes.ToArray())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (i.frame >= Time.frameCount || i.due > Time.now) continue;
                invokes.Remove(i);
                var m = EngineHost.FindMethod(i.owner.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else EngineHost.Call(i.owner, m);
            }
        }

        // A coroutine ended: the ones waiting on it go on at once.
        internal static void ResumeWaiters(Coroutine finished)
        {
            foreach (var c in routines.ToArray())
                if (!c.done && c.WaitsFor(finished) && c.owner != null) c.Step();
        }

        internal static void ResetScheduler() { routines.Clear(); invokes.Clear(); }
    }
}
