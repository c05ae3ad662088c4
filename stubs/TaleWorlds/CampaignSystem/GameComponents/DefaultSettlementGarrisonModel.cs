// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSettlementGarrisonModel : SettlementGarrisonModel
    {
        public override ExplainedNumber CalculateGarrisonChange(Settlement settlement, bool includeDescriptions = false)
        {
            // The garrison grows by a fixed 1, and the includeDescriptions argument is ignored.
            return new ExplainedNumber(1f);
        }

        public override ExplainedNumber CalculateGarrisonChangeAutoRecruitment(Settlement settlement, bool includeDescriptions = false)
        {
            return new ExplainedNumber(0f);
        }

        public override int FindNumberOfTroopsToLeaveToGarrison(MobileParty mobileParty, Settlement settlement)
        {
            return 0;
        }

        public override int FindNumberOfTroopsToTakeFromGarrison(MobileParty mobileParty, Settlement settlement, float idealGarrisonStrengthPerWalledCenter = 0)
        {
            return 0;
        }
    }
}
