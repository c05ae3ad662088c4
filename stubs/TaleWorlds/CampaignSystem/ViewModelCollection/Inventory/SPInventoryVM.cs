// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Inventory
{
    public class SPInventoryVM : ViewModel
    {
        // The other side's items, the main party's items and the main hero's four weapon slots; an
        // item above the hero's skill in its relevant skill cannot be used.
        public SPInventoryVM(InventoryLogic inventoryLogic)
        {
            InventoryLogic = inventoryLogic;
            foreach (ItemRosterElement element in inventoryLogic.OtherRoster ?? new ItemRoster())
            {
                LeftItemListVM.Add(CreateItem(element, InventoryLogic.InventorySide.OtherInventory, null));
            }
            foreach (ItemRosterElement element in MobileParty.MainParty.ItemRoster)
            {
                RightItemListVM.Add(CreateItem(element, InventoryLogic.InventorySide.PlayerInventory, null));
            }
            CharacterWeapon1Slot = CreateSlot(EquipmentIndex.Weapon0);
            CharacterWeapon2Slot = CreateSlot(EquipmentIndex.Weapon1);
            CharacterWeapon3Slot = CreateSlot(EquipmentIndex.Weapon2);
            CharacterWeapon4Slot = CreateSlot(EquipmentIndex.Weapon3);
            RefreshInformationValues();
        }

        public InventoryLogic InventoryLogic { get; }

        public MBBindingList<SPItemVM> LeftItemListVM { get; } = new MBBindingList<SPItemVM>();

        public MBBindingList<SPItemVM> RightItemListVM { get; } = new MBBindingList<SPItemVM>();

        public SPItemVM CharacterWeapon1Slot { get; set; }

        public SPItemVM CharacterWeapon2Slot { get; set; }

        public SPItemVM CharacterWeapon3Slot { get; set; }

        public SPItemVM CharacterWeapon4Slot { get; set; }

        public string PlayerSideCapacityExceededText { get; set; }

        public HintViewModel PlayerSideCapacityExceededHint { get; set; }

        public bool PlayerEquipmentCountWarned { get; set; }

        public bool IsDoneDisabled { get; set; }

        private SPItemVM CreateSlot(EquipmentIndex index)
        {
            EquipmentElement element = Hero.MainHero.BattleEquipment[index];
            return element.Item == null ? null : CreateItem(new ItemRosterElement(element, 1), InventoryLogic.InventorySide.Equipment, index);
        }

        private SPItemVM CreateItem(ItemRosterElement element, InventoryLogic.InventorySide side, EquipmentIndex? index)
        {
            ItemObject item = element.EquipmentElement.Item;
            bool canUse = item.RelevantSkill == null || Hero.MainHero.GetSkillValue(item.RelevantSkill) >= item.Difficulty;
            return new SPItemVM(InventoryLogic, Hero.MainHero.IsFemale, canUse, InventoryLogic.Mode, element, side, "", "", item.Value, index);
        }

        /// <summary>
        /// This stub sets fixed English texts and clears both flags whatever the inventory holds,
        /// while the game's view model works these values out from the current inventory.
        /// </summary>
        public void RefreshInformationValues()
        {
            PlayerSideCapacityExceededText = new TextObject("Capacity exceeded").ToString();
            PlayerSideCapacityExceededHint = new HintViewModel(new TextObject("You are carrying more than your capacity."));
            PlayerEquipmentCountWarned = false;
            IsDoneDisabled = false;
        }
    }
}
