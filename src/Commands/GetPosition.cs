/*
 * Console command that reports the player's position: the main agent's position during a mission
 * with a spawned player agent, otherwise the main party's 2D map position.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.MountAndBlade;

namespace ROT.Commands;

class GetPosition
{
    [CommandLineArgumentFunction("get_position", "rot")]
    public static string Execute(List<string> strings)
    {
        string error = "";
        if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }
        if (Campaign.Current is null)
        {
            return "No campaign found, are you in the right game mode?";
        }

        // Checked first so that inside a mission the agent's position wins over the map party's.
        if (Mission.Current?.MainAgent is not null)
        {
            return "Main Agent Position: " + Mission.Current.MainAgent.Position.ToString();
        }

        return "Main Party Position: " + MobileParty.MainParty.Position2D.ToString();
    }
}
