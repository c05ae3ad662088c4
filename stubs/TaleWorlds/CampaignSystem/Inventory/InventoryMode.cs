// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Inventory
{
    public enum InventoryMode
    {
        Default,
        Trade,
        Loot,
        Stash,
        Warehouse
    }
}
