// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Inventory
{
    public class SPItemVM : ViewModel
    {
        public SPItemVM(InventoryLogic inventoryLogic, bool isHeroFemale, bool canCharacterUseItem, InventoryMode usageType, ItemRosterElement newItem, InventoryLogic.InventorySide inventorySide, string fiveStackShortcutKeyText, string entireStackShortcutKeyText, int itemCost = 0, EquipmentIndex? itemType = null)
        {
            InventoryLogic = inventoryLogic;
            ItemRosterElement = newItem;
            InventorySide = inventorySide;
            CanCharacterUseItem = canCharacterUseItem;
            ItemCost = itemCost;
            ItemType = itemType;
            ImageIdentifier = new ImageIdentifierVM(newItem.EquipmentElement.Item, string.Empty);
        }

        public InventoryLogic InventoryLogic { get; }

        public ItemRosterElement ItemRosterElement { get; set; }

        public InventoryLogic.InventorySide InventorySide { get; }

        public bool CanCharacterUseItem { get; set; }

        public int ItemCost { get; set; }

        public EquipmentIndex? ItemType { get; }

        public ImageIdentifierVM ImageIdentifier { get; set; }
    }
}
