/*
 * Console command that finds a living hero by name and snaps the campaign map camera to that
 * hero's position, playing a UI sound as it moves.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.MountAndBlade.View;
using SandBox.View.Map;

namespace ROT.Commands;

class FocusParty
{
    [CommandLineArgumentFunction("focus_party", "rot")]
    public static string Execute(List<string> strings)
    {
        string error = "";
        if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }
        if (Campaign.Current is null)
        {
            return "No campaign found, are you in the right game mode?";
        }

        if (CampaignCheats.CheckHelp(strings))
        {
            return "Format is \"rot.focus_party\" [hero_name].";
        }

        // All arguments are joined with spaces, so multi-word names need no quoting; with no
        // arguments the name is empty and matches the first alive hero, since every string
        // contains the empty string.
        string name = string.Join(" ", strings);

        // Case-insensitive substring match where the first hit wins, so a short fragment can pick
        // an unintended hero.
        Hero hero = Campaign.Current.AliveHeroes.FirstOrDefault(h => h.Name.ToString().ToLower().Contains(name.ToLower()));

        if (hero is null) { return "Could not find " + name; }
        if (hero.PartyBelongedTo is null) { return hero.Name + " does not belong to a party"; }

        Vec2 position = hero.GetPosition().AsVec2;

        UISoundsHelper.PlayUISound("event:/ui/default");
        MapScreen.Instance.FastMoveCameraToPosition(position);

        return "";
    }
}
