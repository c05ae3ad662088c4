// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public struct ItemRosterElement
    {
        public ItemRosterElement(ItemObject item, int number = 1, ItemModifier itemModifier = null)
        {
            EquipmentElement = new EquipmentElement(item, itemModifier);
            Amount = number;
        }

        public ItemRosterElement(EquipmentElement rosterElement, int number = 1)
        {
            EquipmentElement = rosterElement;
            Amount = number;
        }

        public EquipmentElement EquipmentElement { get; private set; }

        public int Amount { get; private set; }
    }
}
