// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Election
{
    public class SettlementClaimantPreliminaryDecision : KingdomDecision
    {
        public SettlementClaimantPreliminaryDecision(Kingdom kingdom, Settlement settlement)
            : base(kingdom)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        internal override void Resolve()
        {
        }
    }
}
