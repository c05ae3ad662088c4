// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public class MbEvent
    {
        private readonly List<(object Owner, Action Action)> _listeners = new List<(object, Action)>();

        public void AddNonSerializedListener(object owner, Action action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action();
            }
        }
    }

    public class MbEvent<T>
    {
        private readonly List<(object Owner, Action<T> Action)> _listeners = new List<(object, Action<T>)>();

        public void AddNonSerializedListener(object owner, Action<T> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T arg1)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(arg1);
            }
        }
    }

    public class MbEvent<T1, T2>
    {
        private readonly List<(object Owner, Action<T1, T2> Action)> _listeners = new List<(object, Action<T1, T2>)>();

        public void AddNonSerializedListener(object owner, Action<T1, T2> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T1 arg1, T2 arg2)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(arg1, arg2);
            }
        }
    }

    public class MbEvent<T1, T2, T3>
    {
        private readonly List<(object Owner, Action<T1, T2, T3> Action)> _listeners = new List<(object, Action<T1, T2, T3>)>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(arg1, arg2, arg3);
            }
        }
    }

    public class MbEvent<T1, T2, T3, T4>
    {
        private readonly List<(object Owner, Action<T1, T2, T3, T4> Action)> _listeners = new List<(object, Action<T1, T2, T3, T4>)>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3, T4> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(arg1, arg2, arg3, arg4);
            }
        }
    }

    public class MbEvent<T1, T2, T3, T4, T5>
    {
        private readonly List<(object Owner, Action<T1, T2, T3, T4, T5> Action)> _listeners = new List<(object, Action<T1, T2, T3, T4, T5>)>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3, T4, T5> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(arg1, arg2, arg3, arg4, arg5);
            }
        }
    }

    public class MbEvent<T1, T2, T3, T4, T5, T6>
    {
        private readonly List<(object Owner, Action<T1, T2, T3, T4, T5, T6> Action)> _listeners = new List<(object, Action<T1, T2, T3, T4, T5, T6>)>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3, T4, T5, T6> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(arg1, arg2, arg3, arg4, arg5, arg6);
            }
        }
    }
}
