/*
 * Console command that lets a player with cheats on pick two factions and register a custom
 * storyline war between them, then attach short flavor text. Kingdoms and clans are merged into
 * one list of non-bandit factions for a multi-selection popup. Its confirm callback passes the two
 * picks to the storyline wars store. If a war comes back, it opens a text popup whose result
 * becomes that war's flavor text, all after Execute has already returned.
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

class AddCustomWar
{
    [CommandLineArgumentFunction("add_custom_war", "rot")]
    public static string Execute(List<string> strings)
    {
        string error = "";
        if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }
        if (Campaign.Current is null) { return new TextObject("{=ROTrCEbMrlr}You must load a save game to edit storyline wars.").ToString(); }

        if (!CampaignCheats.CheckParameters(strings, 0) || CampaignCheats.CheckHelp(strings))
        {
            return "Format is \"rot.add_custom_war\"";
        }

        // Kingdoms and clans are cast to IFaction so both kinds share one list, each entry shown
        // with its name and banner.
        List<InquiryElement> factions = Campaign.Current.Kingdoms.ConvertAll(k => (IFaction)k)
            .Concat(Campaign.Current.Clans.ConvertAll(c => (IFaction)c))
            .Where(f => !f.IsBanditFaction)
            .ToList().ConvertAll(f => new InquiryElement(f, f.Name.ToString(), new ImageIdentifier(f.Banner)));

        // Minimum and maximum selections are both 2, which is what lets the callback read indexes
        // 0 and 1 without a count check.
        MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(new TextObject("{=ROTvkWwmP4t}Choose Factions").ToString(), string.Empty, factions, true, 2, 2, GameTexts.FindText("str_next").ToString(),
            string.Empty,
            (List<InquiryElement> factions) =>
            {
                IFaction faction1 = (IFaction)factions[0].Identifier;
                IFaction faction2 = (IFaction)factions[1].Identifier;

                ROTStorylineWar war = SubModule.StorylineWars.AddCustomWar(faction1, faction2);
                // A null result ends the flow, leaving no war to attach flavor text to.
                if (war is null) { return; }

                InformationManager.ShowTextInquiry(new TextInquiryData(new TextObject("{=ROTfZxoeZdd}Add Flavor Text").ToString(), new TextObject("{=ROTAZPDfnVV}Add some text describing the war").ToString(), true, false, GameTexts.FindText("str_done").ToString(), string.Empty,
                    delegate (string result)
                    {
                        war.FlavorText = new TextObject("{=!}" + result);

                    }, delegate { }, false, delegate (string text)
                    {
                        // Input over 60 characters blocks confirmation; a 61-character string
                        // returns false with "Text too long".
                        if (text.Length > 60)
                        {
                            return new System.Tuple<bool, string>(false, "Text too long");
                        }
                        return new System.Tuple<bool, string>(true, string.Empty);
                    })
                , false, false);

            }, (List<InquiryElement> factions) => { },
            string.Empty, true), true);

        // Empty because the outcome is reported by the popups, not the console.
        return string.Empty;
    }
}
