/*
 * Console command that sets, rather than flips, the core behavior's extra gear skill requirement
 * flag from a single "0" or "1" argument and reports the resulting state.
 */
using ROT.Misc;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;

namespace ROT.Commands
{
    class ToggleGearRequirements
    {
        [CommandLineArgumentFunction("toggle_extra_gear_skill_requirements", "rot")]
        public static string Execute(List<string> strings)
        {
            string error = "";
            if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }

            if (Campaign.Current is null)
            {
                return "No campaign found, are you in the right game mode?";
            }

            // Any argument other than exactly "0" or "1", such as "true" or "01", gets the format
            // message.
            if (!CampaignCheats.CheckParameters(strings, 1) || CampaignCheats.CheckHelp(strings) || (strings[0] != "0" && strings[0] != "1"))
            {
                return "Format is \"rot.toggle_extra_gear_skill_requirements\" [0|1].";
            }

            // The flag lives on the core behavior, so without it there is nothing to set.
            if(SubModule.CoreBehavior == null)
            {
                return "unexpected error";
            }

            if (strings[0] == "1")
            {
                SubModule.CoreBehavior.ExtraGearRequirements = true;
            }
            else
            {
                SubModule.CoreBehavior.ExtraGearRequirements = false;
            }

            return "Extra gear requirements " + (SubModule.CoreBehavior.ExtraGearRequirements ? "enabled" : "disabled") + ".";
        }
    }
}
