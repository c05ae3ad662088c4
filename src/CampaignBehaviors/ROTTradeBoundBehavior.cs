using System.Linq;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Villages bound to a bandit-owned settlement trade with that settlement. The game gives them
    /// no trade bound, and clears it again when trade bounds are recomputed, so the bound is
    /// restored every day and whenever a settlement changes hands, as at game start.
    /// </summary>
    internal class ROTTradeBoundBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, SetBanditTradeBounds);
            CampaignEvents.OnSettlementOwnerChangedEvent.AddNonSerializedListener(this,
                (settlement, openToClaim, newOwner, oldOwner, capturerHero, detail) => SetBanditTradeBounds());
        }

        private void SetBanditTradeBounds()
        {
            foreach (var village in Settlement.FindAll(s => s.IsVillage).Select(s => s.Village))
            {
                if (village.Bound?.MapFaction != null && village.Bound.MapFaction.IsBanditFaction && village.TradeBound == null)
                {
                    // TradeBound has no public setter.
                    AccessTools.Property(village.GetType(), "TradeBound").SetValue(village, village.Bound);
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
        }
    }
}
