// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.InputSystem
{
    public class InputContext
    {
        private readonly List<GameKeyContext> _categories = new List<GameKeyContext>();

        public void RegisterHotKeyCategory(GameKeyContext category)
        {
            if (category != null && !_categories.Contains(category))
            {
                _categories.Add(category);
            }
        }

        public bool IsKeyPressed(InputKey key)
        {
            return Input.IsKeyPressed(key);
        }

        public bool IsKeyReleased(InputKey key)
        {
            return Input.IsKeyReleased(key);
        }

        public bool IsHotKeyDownAndReleased(string hotKeyId)
        {
            return _categories.Select(c => c.GetHotKey(hotKeyId)).Any(h => h != null && h.Keys.Any(Input.IsKeyReleased));
        }
    }
}
