// Stand-in for StrangeIoC's signals (strange.extensions.signal.impl): Signal<T> and Signal<T, U>, which call their
// listeners at once, in the order they were added.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public class Signal<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> listener)
        {
            listeners.Add(listener);
        }

        public void Dispatch(T value)
        {
            foreach (Action<T> listener in listeners.ToArray())
            {
                listener(value);
            }
        }
    }

    public class Signal<T, U>
    {
        private readonly List<Action<T, U>> listeners = new List<Action<T, U>>();

        public void AddListener(Action<T, U> listener)
        {
            listeners.Add(listener);
        }

        public void Dispatch(T first, U second)
        {
            foreach (Action<T, U> listener in listeners.ToArray())
            {
                listener(first, second);
            }
        }
    }
}
