// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class SetPartyAiAction
    {
        public static void GetActionForBesiegingSettlement(MobileParty owner, Settlement settlement)
        {
            owner.DefaultBehavior = AiBehavior.BesiegeSettlement;
            owner.TargetSettlement = settlement;
            owner.TargetParty = null;
        }

        public static void GetActionForEngagingParty(MobileParty owner, MobileParty mobileParty)
        {
            owner.DefaultBehavior = AiBehavior.EngageParty;
            owner.TargetParty = mobileParty;
            owner.TargetSettlement = null;
        }

        public static void GetActionForPatrollingAroundSettlement(MobileParty owner, Settlement settlement)
        {
            owner.DefaultBehavior = AiBehavior.PatrolAroundPoint;
            owner.TargetSettlement = settlement;
            owner.TargetParty = null;
        }

        public static void GetActionForVisitingSettlement(MobileParty owner, Settlement settlement)
        {
            owner.DefaultBehavior = AiBehavior.GoToSettlement;
            owner.TargetSettlement = settlement;
            owner.TargetParty = null;
        }
    }
}
