// Stand-in for NodeCanvas's BehaviourTreeOwner component: runs the action tasks it is given in turn
// on its GameObject, each from OnExecute through OnUpdate (once per frame) until EndAction, looping.
// Host API: SetTasks(params ActionTask[]) / AddTask(ActionTask) hand it its tasks (the graph).
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTreeOwner : MonoBehaviour
    {
        private Graph _graph = new Graph();
        private Blackboard _blackboard;
        private int current;

        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }

        public Graph graph
        {
            get { return _graph; }
            set { StopBehaviour(); _graph = value ?? new Graph(); }
        }

        // The Blackboard on this GameObject (one is added if there is none).
        public IBlackboard blackboard
        {
            get
            {
                if (_blackboard == null)
                {
                    _blackboard = GetComponent<Blackboard>();
                    if (_blackboard == null) _blackboard = gameObject.AddComponent<Blackboard>();
                }
                return _blackboard;
            }
        }

        private List<ActionTask> tasks { get { return _graph.tasks; } }

        // Replaces the tasks; a running tree restarts from the first one.
        public void SetTasks(params ActionTask[] newTasks)
        {
            bool wasRunning = isRunning;
            StopBehaviour();
            _graph.tasks = new List<ActionTask>(newTasks ?? new ActionTask[0]);
            if (wasRunning) StartBehaviour();
        }

        public void AddTask(ActionTask task)
        {
            if (task != null) tasks.Add(task);
        }

        // Starts from the first task, or resumes when paused.
        public void StartBehaviour()
        {
            if (isRunning && isPaused)
            {
                isPaused = false;
                if (current < tasks.Count && tasks[current].isRunning)
                    tasks[current].ExecuteAction(this, blackboard);
                return;
            }
            if (isRunning) return;
            isRunning = true;
            isPaused = false;
            current = 0;
        }

        public void PauseBehaviour()
        {
            if (!isRunning || isPaused) return;
            isPaused = true;
            if (current < tasks.Count) tasks[current].PauseAction();
        }

        public void StopBehaviour()
        {
            if (!isRunning) return;
            isRunning = false;
            isPaused = false;
            if (current < tasks.Count) tasks[current].StopAction();
            current = 0;
        }

        private void OnEnable() { StartBehaviour(); }

        private void OnDisable() { StopBehaviour(); }

        // One tick: update the current task (starting it first if needed); when it ends, the next
        // starts in the same frame, at most one pass over the tasks per frame.
        private void Update()
        {
            int started = 0;
            while (isRunning && !isPaused && tasks.Count > 0)
            {
                if (current >= tasks.Count) current = 0;
                ActionTask task = tasks[current];
                bool fresh = !task.isRunning;
                if (fresh)
                {
                    if (started++ >= tasks.Count) return;
                    task.ExecuteAction(this, blackboard);
                }
                if (task.isRunning && isRunning && !isPaused) task.UpdateAction(fresh ? 0f : Time.deltaTime);
                if (task.isRunning || !isRunning || isPaused) return;
                current = (current + 1) % tasks.Count;
            }
        }
    }
}
