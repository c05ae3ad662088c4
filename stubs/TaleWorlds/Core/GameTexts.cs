// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.Core
{
    public static class GameTexts
    {
        /// <summary>
        /// Only these few ids resolve in this stub; the game's GameTexts looks ids up among texts
        /// loaded from its string files.
        /// </summary>
        private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>
        {
            ["str_back"] = "Back",
            ["str_can_not_retreat"] = "You can not retreat now.",
            ["str_cancel"] = "Cancel",
            ["str_done"] = "Done",
            ["str_lands_around_settlement"] = "Lands around {SETTLEMENT}",
            ["str_next"] = "Next",
            ["str_no"] = "No",
            ["str_ok"] = "OK",
            ["str_yes"] = "Yes"
        };

        public static TextObject FindText(string id, string variation = null)
        {
            string key = variation == null ? id : id + "." + variation;
            if (_texts.TryGetValue(key, out string text) || _texts.TryGetValue(id, out text))
            {
                return new TextObject(text);
            }
            return new TextObject("ERROR: Text with id " + id + " doesn't exist.");
        }
    }
}
