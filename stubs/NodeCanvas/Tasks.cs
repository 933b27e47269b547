// Stand-in for NodeCanvas's Task and ActionTask: the life cycle of an AI action (init once, execute,
// update each frame until EndAction, stop, pause), driven by a BehaviourTreeOwner.
using System;
using System.Reflection;
using NodeCanvas.Framework.Internal;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Task
    {
        private bool initialized;
        private string initError;

        public Component agent { get; private set; }
        public IBlackboard blackboard { get; private set; }
        public virtual string name { get { return GetType().Name; } }

        // Called once, on the first run; a returned string is an error that keeps the task from running.
        protected virtual string OnInit() { return null; }

        // Binds the task to its agent and blackboard; false when OnInit reported an error.
        internal bool Set(Component newAgent, IBlackboard newBlackboard)
        {
            if (!ReferenceEquals(newBlackboard, blackboard) || !initialized)
                ParameterBinder.Bind(this, newBlackboard);
            agent = newAgent;
            blackboard = newBlackboard;
            if (!initialized)
            {
                initialized = true;
                initError = OnInit();
                if (initError != null) Debug.LogError("Task " + name + " failed to initialize: " + initError);
            }
            return initError == null;
        }

        public override string ToString() { return name; }
    }

    public abstract class ActionTask : Task
    {
        public Status status { get; private set; } = Status.Resting;
        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }
        // Seconds of update time since OnExecute (pauses don't count).
        public float elapsedTime { get; private set; }

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnPause() { }

        public void EndAction() { EndAction(true); }

        public void EndAction(bool success)
        {
            if (!isRunning) return;
            isRunning = false;
            isPaused = false;
            status = success ? Status.Success : Status.Failure;
            OnStop();
        }

        // Starts the action (OnExecute) unless it is already running; resumes it when paused.
        internal Status ExecuteAction(Component newAgent, IBlackboard bb)
        {
            if (isRunning)
            {
                isPaused = false;
                return status;
            }
            if (!Set(newAgent, bb))
            {
                status = Status.Error;
                return status;
            }
            isRunning = true;
            isPaused = false;
            elapsedTime = 0f;
            status = Status.Running;
            OnExecute();
            return status;
        }

        internal void UpdateAction(float deltaTime)
        {
            if (!isRunning || isPaused) return;
            elapsedTime += deltaTime;
            OnUpdate();
        }

        internal void PauseAction()
        {
            if (!isRunning || isPaused) return;
            isPaused = true;
            OnPause();
        }

        // Interrupts a running action: OnStop runs and the status goes back to Resting.
        internal void StopAction()
        {
            if (!isRunning) return;
            isRunning = false;
            isPaused = false;
            status = Status.Resting;
            OnStop();
        }
    }
}

namespace NodeCanvas.Framework.Internal
{
    // Gives every BBParameter field of a task an instance (the unset ones too) and the task's blackboard.
    internal static class ParameterBinder
    {
        internal static void Bind(Task task, IBlackboard bb)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = task.GetType(); t != null && t != typeof(Task); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (!typeof(BBParameter).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
                    BBParameter p = (BBParameter)f.GetValue(task);
                    if (p == null)
                    {
                        p = (BBParameter)Activator.CreateInstance(f.FieldType);
                        f.SetValue(task, p);
                    }
                    p.bb = bb;
                }
            }
        }
    }
}
