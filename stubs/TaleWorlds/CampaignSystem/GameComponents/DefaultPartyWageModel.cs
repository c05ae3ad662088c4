// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartyWageModel : PartyWageModel
    {
        public override int MaxWage => 10000;

        public override int GetCharacterWage(CharacterObject character)
        {
            return character.TroopWage;
        }

        // Each member's wage as the game's wage model gives it.
        public override ExplainedNumber GetTotalWage(MobileParty mobileParty, bool includeDescriptions = false)
        {
            PartyWageModel model = Campaign.Current.Models.PartyWageModel;
            return new ExplainedNumber(mobileParty.MemberRoster.Sum(e => model.GetCharacterWage(e.Character) * e.Number), includeDescriptions);
        }

        public override int GetTroopRecruitmentCost(CharacterObject troop, Hero buyerHero, bool withoutItemCost = false)
        {
            return 0;
        }
    }
}
