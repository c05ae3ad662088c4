// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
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
            return 2;
        }

        public override ExplainedNumber GetTotalWage(MobileParty mobileParty, bool includeDescriptions = false)
        {
            return new ExplainedNumber(mobileParty.MemberRoster.TotalManCount * 2f, includeDescriptions);
        }

        public override int GetTroopRecruitmentCost(CharacterObject troop, Hero buyerHero, bool withoutItemCost = false)
        {
            return 0;
        }
    }
}
