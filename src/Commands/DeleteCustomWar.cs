/*
 * Console command that lists only the custom storyline wars, each labelled "faction1 vs faction2",
 * in a single-choice popup and deletes the chosen one through the storyline wars store. The
 * deletion runs in the popup's callback after Execute has returned an empty string.
 */
using ROT.CampaignBehaviors;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.Localization;

namespace ROT.Commands;

internal class DeleteCustomWar
{
    [CommandLineArgumentFunction("delete_custom_war", "rot")]
    public static string Execute(List<string> strings)
    {
        string error = "";
        if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }
        if (Campaign.Current is null) { return new TextObject("{=ROTrCEbMrlr}You must load a save game to edit storyline wars.").ToString(); }

        if (!CampaignCheats.CheckParameters(strings, 0) || CampaignCheats.CheckHelp(strings))
        {
            return "Format is \"rot.delete_custom_war\"";
        }

        // Each element carries the war object itself as its identifier, which the callback casts
        // back to ROTStorylineWar.
        List<InquiryElement> wars = SubModule.StorylineWars.Wars.Where(w => w.IsCustom).ToList()
            .ConvertAll(w => new InquiryElement(w, w.Faction1.Name + " vs " + w.Faction2.Name, null));

        // Minimum and maximum are both 1, so the callback can read wars[0] directly; with no
        // custom wars the popup opens with an empty list.
        MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData("Which war would you like to delete?", string.Empty, wars, true, 1, 1, GameTexts.FindText("str_done").ToString(),
            string.Empty,
            (List<InquiryElement> wars) =>
            {
                ROTStorylineWar war = (ROTStorylineWar)wars[0].Identifier;
                SubModule.StorylineWars.DeleteCustomWar(war);
            }, (List<InquiryElement> wars) => { },
            string.Empty, true), true);

        return string.Empty;
    }
}
