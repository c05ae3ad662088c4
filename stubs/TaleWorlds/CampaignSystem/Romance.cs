// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public static class Romance
    {
        public enum RomanceLevelEnum
        {
            Untested,
            MatchMadeByFamily,
            CourtshipStarted,
            CoupleDecidedThatTheyAreCompatible,
            CoupleAgreedOnMarriage,
            Marriage
        }

        public class RomanticState
        {
            public Hero Person1 { get; set; }

            public Hero Person2 { get; set; }

            public RomanceLevelEnum Level { get; set; }
        }

        public static List<RomanticState> RomanticStateList { get; } = new List<RomanticState>();
    }
}
