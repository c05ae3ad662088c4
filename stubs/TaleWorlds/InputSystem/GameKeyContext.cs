// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public class GameKeyContext
    {
        private readonly Dictionary<string, HotKey> _hotKeys = new Dictionary<string, HotKey>();

        public GameKeyContext(string id)
        {
            GameKeyCategoryId = id;
        }

        public string GameKeyCategoryId { get; }

        public void RegisterHotKey(HotKey hotKey)
        {
            _hotKeys[hotKey.Id] = hotKey;
        }

        public HotKey GetHotKey(string hotKeyId)
        {
            return _hotKeys.TryGetValue(hotKeyId, out HotKey hotKey) ? hotKey : null;
        }
    }
}
