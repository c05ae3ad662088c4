// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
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

        // The inventory lets a hero equip an item whose relevant skill is at least its difficulty.
        public static bool CanCharacterUseItem(Hero hero, ItemObject item)
        {
            return item.RelevantSkill == null || hero.GetSkillValue(item.RelevantSkill) >= item.Difficulty;
        }

        public InventoryMode Mode { get; set; }

        public ItemRoster OtherRoster { get; set; }
    }
}
