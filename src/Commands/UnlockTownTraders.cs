/*
 * Console command that takes no arguments and asks the town traders behavior to unlock its traders
 * for the current save, then prints a fixed confirmation.
 */
using ROT.Misc;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;

namespace ROT.Commands
{
    class UnlockTownTraders
    {
        [CommandLineArgumentFunction("unlock_town_traders", "rot")]
        public static string Execute(List<string> strings)
        {
            string error = "";
            if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }

            if (Campaign.Current is null)
            {
                return "No campaign found, are you in the right game mode?";
            }

            if (!CampaignCheats.CheckParameters(strings, 0) || CampaignCheats.CheckHelp(strings))
            {
                return "Format is \"rot.unlock_town_traders\".";
            }

            // Without the town traders behavior there is nothing to unlock, so a generic error is
            // returned.
            if (SubModule.TownTradersBehavior == null)
            {
                return "unexpected error";
            }

            SubModule.TownTradersBehavior.UnlockTraders();

            return "Good Master Thorzak, Maester Pycelle, Brendel Byrne, and Mag Mar have been unlocked for this save.";
        }
    }
}
