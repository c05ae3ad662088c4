// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Settlements
{
    public class TownMarketData
    {
        public int GetPrice(ItemObject item, MobileParty tradingParty = null, bool isSelling = false, PartyBase merchantParty = null)
        {
            return item == null ? 0 : 100;
        }

        // An item with a modifier costs its value times the modifier's price factor.
        public int GetPrice(EquipmentElement itemRosterElement, MobileParty tradingParty = null, bool isSelling = false, PartyBase merchantParty = null)
        {
            return (int)((itemRosterElement.Item?.Value ?? 0) * (itemRosterElement.ItemModifier?.PriceMultiplier ?? 1f));
        }
    }
}
