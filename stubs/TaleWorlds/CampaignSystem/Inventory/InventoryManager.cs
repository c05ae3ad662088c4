// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.ViewModelCollection.Inventory;
using TaleWorlds.GauntletUI;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade.GauntletUI.Widgets.Inventory;

namespace TaleWorlds.CampaignSystem.Inventory
{
    public static class InventoryManager
    {
        public static InventoryMode CurrentMode { get; private set; }

        public static ItemRoster CurrentOtherRoster { get; private set; }

        public static void OpenScreenAsLoot(Dictionary<PartyBase, ItemRoster> itemRostersToLoot)
        {
            CurrentMode = InventoryMode.Loot;
            CurrentOtherRoster = null;
            foreach (KeyValuePair<PartyBase, ItemRoster> pair in itemRostersToLoot)
            {
                CurrentOtherRoster = pair.Value;
            }
            Console.WriteLine("[inventory] loot screen opened");
            OpenScreen();
        }

        public static void OpenScreenAsInventory()
        {
            CurrentMode = InventoryMode.Default;
            CurrentOtherRoster = null;
            Console.WriteLine("[inventory] inventory screen opened");
            OpenScreen();
        }

        // The inventory screen: its view model and one item tuple widget per item, printed.
        private static void OpenScreen()
        {
            var inventory = new SPInventoryVM(new InventoryLogic { Mode = CurrentMode, OtherRoster = CurrentOtherRoster });
            var context = new UIContext();
            SPItemVM[] slots = { inventory.CharacterWeapon1Slot, inventory.CharacterWeapon2Slot, inventory.CharacterWeapon3Slot, inventory.CharacterWeapon4Slot };
            foreach (SPItemVM item in inventory.LeftItemListVM.Concat(inventory.RightItemListVM).Concat(slots.Where(s => s != null)))
            {
                var widget = new InventoryItemTupleWidget(context) { ItemID = item.ItemRosterElement.EquipmentElement.Item.StringId };
                Console.WriteLine("  " + item.InventorySide + (item.ItemType.HasValue ? " " + item.ItemType : "") + ": " + item.ItemRosterElement.EquipmentElement.Item.Name + " x" + item.ItemRosterElement.Amount
                    + (item.CanCharacterUseItem ? "" : " (cannot use)") + (widget.DefaultBrush != null ? " [" + widget.DefaultBrush.Name + "]" : "")
                    + (item.ImageIdentifier?.Id != item.ItemRosterElement.EquipmentElement.Item.StringId ? " (image " + item.ImageIdentifier?.Id + ")" : ""));
            }
            if (inventory.PlayerEquipmentCountWarned)
            {
                Console.WriteLine("  " + inventory.PlayerSideCapacityExceededText + (inventory.IsDoneDisabled ? " (done disabled)" : ""));
            }
        }

        public static void OpenScreenAsReceiveItems(ItemRoster items, TextObject leftRosterName, Action doneLogicDelegate = null)
        {
            CurrentMode = InventoryMode.Default;
            CurrentOtherRoster = items;
            Console.WriteLine("[inventory] " + leftRosterName);
            // Runs the done delegate at once, with no screen shown; in the game it runs only after
            // the player closes the inventory screen.
            doneLogicDelegate?.Invoke();
        }
    }
}
