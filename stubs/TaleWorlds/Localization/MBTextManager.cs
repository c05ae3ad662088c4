// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Localization
{
    public static class MBTextManager
    {
        /// <summary>
        /// GOLD_ICON starts as plain text in this stub, where the game sets it to an inline icon
        /// image tag.
        /// </summary>
        private static readonly Dictionary<string, object> Variables = new Dictionary<string, object>
        {
            { "GOLD_ICON", "(gold)" }
        };

        public static void SetTextVariable(string variableName, string content, bool sendClients = false)
        {
            Variables[variableName] = content;
        }

        public static void SetTextVariable(string variableName, TextObject content, bool sendClients = false)
        {
            Variables[variableName] = content;
        }

        public static void SetTextVariable(string variableName, int content)
        {
            Variables[variableName] = content;
        }

        public static void SetTextVariable(string variableName, float content)
        {
            Variables[variableName] = content;
        }

        internal static object GetVariable(string variableName)
        {
            return Variables.TryGetValue(variableName, out object value) ? value : null;
        }
    }
}
