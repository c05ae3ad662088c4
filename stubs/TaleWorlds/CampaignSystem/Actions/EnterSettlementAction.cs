// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class EnterSettlementAction
    {
        public static void ApplyForCharacterOnly(Hero hero, Settlement settlement)
        {
            hero.CurrentSettlement = settlement;
            CampaignEventDispatcher.Instance.OnSettlementEntered(null, settlement, hero);
        }

        public static void ApplyForParty(MobileParty mobileParty, Settlement settlement)
        {
            mobileParty.CurrentSettlement = settlement;
            if (mobileParty.LeaderHero != null)
            {
                mobileParty.LeaderHero.CurrentSettlement = settlement;
            }
            CampaignEventDispatcher.Instance.OnSettlementEntered(mobileParty, settlement, mobileParty.LeaderHero);
        }
    }
}
