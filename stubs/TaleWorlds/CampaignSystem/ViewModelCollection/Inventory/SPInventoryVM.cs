// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Inventory
{
    public class SPInventoryVM : ViewModel
    {
        public SPInventoryVM(InventoryLogic inventoryLogic)
        {
            InventoryLogic = inventoryLogic;
            RefreshInformationValues();
        }

        public InventoryLogic InventoryLogic { get; }

        public SPItemVM CharacterWeapon1Slot { get; set; }

        public SPItemVM CharacterWeapon2Slot { get; set; }

        public SPItemVM CharacterWeapon3Slot { get; set; }

        public SPItemVM CharacterWeapon4Slot { get; set; }

        public string PlayerSideCapacityExceededText { get; set; }

        public HintViewModel PlayerSideCapacityExceededHint { get; set; }

        public bool PlayerEquipmentCountWarned { get; set; }

        public bool IsDoneDisabled { get; set; }

        public void RefreshInformationValues()
        {
            PlayerSideCapacityExceededText = new TextObject("Capacity exceeded").ToString();
            PlayerSideCapacityExceededHint = new HintViewModel(new TextObject("You are carrying more than your capacity."));
            PlayerEquipmentCountWarned = false;
            IsDoneDisabled = false;
        }
    }
}
