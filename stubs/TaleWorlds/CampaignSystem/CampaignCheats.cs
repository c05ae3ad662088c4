// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// Cheat checks fail with an error message while CheatMode is off; the help check ignores
    /// letter case.
    /// </summary>
    public static class CampaignCheats
    {
        public static bool CheatMode { get; set; }

        public static bool CheckCheatUsage(ref string ErrorType)
        {
            if (!CheatMode)
            {
                ErrorType = "Cheat mode is disabled!";
                return false;
            }
            ErrorType = "";
            return true;
        }

        public static bool CheckParameters(List<string> strings, int ParameterCount)
        {
            return strings.Count == ParameterCount;
        }

        public static bool CheckHelp(List<string> strings)
        {
            return strings.Count > 0 && strings[0].ToLowerInvariant() == "help";
        }
    }
}
