// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public class ReferenceMBEvent<T1, T2, T3>
    {
        private readonly List<(object Owner, ReferenceAction<T1, T2, T3> Action)> _listeners = new List<(object, ReferenceAction<T1, T2, T3>)>();

        public void AddNonSerializedListener(object owner, ReferenceAction<T1, T2, T3> action)
        {
            _listeners.Add((owner, action));
        }

        public void ClearListeners(object o)
        {
            _listeners.RemoveAll(l => l.Owner == o);
        }

        public void Invoke(T1 t1, T2 t2, ref T3 t3)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Action(t1, t2, ref t3);
            }
        }
    }
}
