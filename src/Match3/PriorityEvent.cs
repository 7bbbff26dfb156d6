using System;
using System.Collections.Generic;

namespace Match3
{
    /// <summary>
    /// A list of callbacks called in ascending priority; equal priorities keep the order added.
    /// </summary>
    public class PriorityEvent
    {
        class Listener
        {
            public Action callback;
            public int priority;
        }

        readonly List<Listener> _listeners = new List<Listener>();

        public void AddListener(Action callback, int priority)
        {
            // Inserted after every listener of the same or lower priority, so the list stays sorted.
            int pos = _listeners.Count;
            while (pos > 0 && _listeners[pos - 1].priority > priority)
                pos--;
            _listeners.Insert(pos, new Listener { callback = callback, priority = priority });
        }

        /// <summary>
        /// Removes the first registration of the callback.
        /// </summary>
        public void RemoveListener(Action callback)
        {
            for (int k = 0; k < _listeners.Count; k++)
            {
                if (_listeners[k].callback == callback)
                {
                    _listeners.RemoveAt(k);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds every callback to result in calling order.
        /// </summary>
        public void GetAllCallback(List<Action> result)
        {
            foreach (var listener in _listeners)
                result.Add(listener.callback);
        }
    }
}
