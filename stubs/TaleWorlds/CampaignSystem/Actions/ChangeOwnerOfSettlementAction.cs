// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    /// <summary>
    /// Each apply call goes to ApplyInternal, which only sets the owner clan (none for a null
    /// owner) and raises the owner-changed event with the previous owner.
    /// </summary>
    public static class ChangeOwnerOfSettlementAction
    {
        public enum ChangeOwnerOfSettlementDetail
        {
            Default,
            BySiege,
            ByBarter,
            ByLeaveFaction,
            ByKingDecision,
            ByGift,
            ByRebellion,
            ByClanDestruction
        }

        public static void ApplyByDefault(Hero hero, Settlement settlement)
        {
            ApplyInternal(settlement, hero, ChangeOwnerOfSettlementDetail.Default);
        }

        public static void ApplyByGift(Settlement settlement, Hero newOwner)
        {
            ApplyInternal(settlement, newOwner, ChangeOwnerOfSettlementDetail.ByGift);
        }

        public static void ApplyByKingDecision(Hero hero, Settlement settlement)
        {
            ApplyInternal(settlement, hero, ChangeOwnerOfSettlementDetail.ByKingDecision);
        }

        // A settlement taken by siege for a kingdom goes to that kingdom's vote.
        internal static void ApplyInternal(Settlement settlement, Hero newOwner, ChangeOwnerOfSettlementDetail detail)
        {
            Hero oldOwner = settlement.Owner;
            settlement.OwnerClan = newOwner?.Clan;
            CampaignEventDispatcher.Instance.OnSettlementOwnerChanged(settlement, false, newOwner, oldOwner, null, detail);
            if (detail == ChangeOwnerOfSettlementDetail.BySiege && newOwner?.Clan?.Kingdom != null)
            {
                newOwner.Clan.Kingdom.UnresolvedDecisions.Add(new SettlementClaimantDecision(newOwner.Clan.Kingdom, settlement));
            }
        }
    }
}
