// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public static class HotKeyManager
    {
        private static readonly Dictionary<string, GameKeyContext> Categories = CreateHostCategories();

        /// <summary>
        /// Only GenericPanelGameKeyCategory, with Exit and Confirm, exists here; any other id gives
        /// null, whereas the game registers many categories.
        /// </summary>
        public static GameKeyContext GetCategory(string categoryId)
        {
            return Categories.TryGetValue(categoryId, out GameKeyContext context) ? context : null;
        }

        private static Dictionary<string, GameKeyContext> CreateHostCategories()
        {
            GameKeyContext genericPanel = new GameKeyContext("GenericPanelGameKeyCategory");
            genericPanel.RegisterHotKey(new HotKey("Exit", "GenericPanelGameKeyCategory", InputKey.Escape));
            genericPanel.RegisterHotKey(new HotKey("Confirm", "GenericPanelGameKeyCategory", InputKey.Enter, InputKey.Space));
            return new Dictionary<string, GameKeyContext> { { genericPanel.GameKeyCategoryId, genericPanel } };
        }
    }
}
