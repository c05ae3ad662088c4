/*
 * Console command that opens the storyline wars popup once a save is loaded and no arguments are
 * given.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.Localization;

namespace ROT.Commands;

class EditStorylineWars
{
    [CommandLineArgumentFunction("edit_storyline_wars", "rot")]
    public static string Execute(List<string> strings)
    {
        if (Campaign.Current is null) { return new TextObject("{=ROTrCEbMrlr}You must load a save game to edit storyline wars.").ToString(); }

        if (!CampaignCheats.CheckParameters(strings, 0) || CampaignCheats.CheckHelp(strings))
        {
            return "Format is \"rot.edit_storyline_wars\"";
        }

        // If the popup manager is null nothing opens, yet the command still reports success.
        SubModule.StorylinePopupManager?.ShowStorylineWarsPopup();

        return "Success";
    }
}
