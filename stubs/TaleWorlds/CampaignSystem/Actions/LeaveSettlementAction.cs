// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class LeaveSettlementAction
    {
        public static void ApplyForCharacterOnly(Hero hero)
        {
            hero.CurrentSettlement = null;
        }

        public static void ApplyForParty(MobileParty mobileParty)
        {
            mobileParty.CurrentSettlement = null;
            if (mobileParty.LeaderHero != null)
            {
                mobileParty.LeaderHero.CurrentSettlement = null;
            }
        }
    }
}
