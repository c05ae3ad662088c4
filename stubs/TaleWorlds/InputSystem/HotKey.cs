// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public class HotKey
    {
        public HotKey(string id, string groupId, params InputKey[] keys)
        {
            Id = id;
            GroupId = groupId;
            Keys = new List<InputKey>(keys);
        }

        public string Id { get; }
        public string GroupId { get; }
        public List<InputKey> Keys { get; }
    }
}
