// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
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
    }
}
