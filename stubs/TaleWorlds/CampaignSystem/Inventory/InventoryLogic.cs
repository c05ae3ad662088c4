// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Roster;

namespace TaleWorlds.CampaignSystem.Inventory
{
    public class InventoryLogic
    {
        public enum InventorySide
        {
            OtherInventory,
            PlayerInventory,
            Equipment,
            None = -1
        }

        public InventoryMode Mode { get; set; }

        public ItemRoster OtherRoster { get; set; }
    }
}
