using System;
using System.Collections.Generic;

namespace Events
{
    /// <summary>
    /// Global message hub: listeners register per event type and SendEvent calls them in the order
    /// they were added. Plain object, created on first use and kept for the whole run, so Instance
    /// is never null; listeners must remove themselves when they go away.
    /// </summary>
    public class EventManager
    {
        public delegate void EventListenerDelegate<T>(T e) where T : Event;

        private static EventManager instance;

        public static EventManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventManager();
                }
                return instance;
            }
        }

        private readonly Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();

        /// <summary>
        /// Adding a listener that is already registered (same target and method) does nothing, so
        /// it is never called twice for one event.
        /// </summary>
        public void AddListener<T>(EventListenerDelegate<T> listener) where T : Event
        {
            if (listener == null)
            {
                return;
            }
            List<Delegate> list;
            if (!listeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Delegate>();
                listeners[typeof(T)] = list;
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        /// <summary>
        /// Matches by target and method, so a new delegate for the same method removes the one
        /// added earlier. Removing an absent listener does nothing.
        /// </summary>
        public void RemoveListener<T>(EventListenerDelegate<T> listener) where T : Event
        {
            List<Delegate> list;
            if (listener != null && listeners.TryGetValue(typeof(T), out list))
            {
                list.Remove(listener);
            }
        }

        /// <summary>
        /// Delivers to the listeners of T registered when the send starts. A listener removed by an
        /// earlier one during this send is skipped; one added during it waits for the next send.
        /// </summary>
        public void SendEvent<T>(T e) where T : Event
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(typeof(T), out list) || list.Count == 0)
            {
                return;
            }
            Delegate[] snapshot = list.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                if (!list.Contains(snapshot[i]))
                {
                    continue;
                }
                ((EventListenerDelegate<T>)snapshot[i])(e);
            }
        }
    }
}
