// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public class Equipment
    {
        private readonly EquipmentElement[] _itemSlots = new EquipmentElement[(int)EquipmentIndex.NumEquipmentSetSlots];

        public Equipment()
        {
        }

        public Equipment(Equipment equipment)
        {
            Array.Copy(equipment._itemSlots, _itemSlots, _itemSlots.Length);
            IsCivilian = equipment.IsCivilian;
        }

        internal bool IsCivilian { get; private set; }

        public EquipmentElement this[int index]
        {
            get => _itemSlots[index];
            set => _itemSlots[index] = value;
        }

        public EquipmentElement this[EquipmentIndex index]
        {
            get => _itemSlots[(int)index];
            set => _itemSlots[(int)index] = value;
        }

        public EquipmentElement Horse => this[EquipmentIndex.Horse];

        public Equipment Clone(bool cloneWithoutWeapons = false)
        {
            Equipment clone = new Equipment(this);
            if (cloneWithoutWeapons)
            {
                for (EquipmentIndex index = EquipmentIndex.WeaponItemBeginSlot; index < EquipmentIndex.NumAllWeaponSlots; index++)
                {
                    clone[index] = default;
                }
            }
            return clone;
        }

        public void AddEquipmentToSlotWithoutAgent(EquipmentIndex equipmentIndex, EquipmentElement equipmentElement)
        {
            this[equipmentIndex] = equipmentElement;
        }

        public static void SwapWeapons(Equipment equipment, EquipmentIndex firstSlot, EquipmentIndex secondSlot)
        {
            EquipmentElement first = equipment[firstSlot];
            equipment[firstSlot] = equipment[secondSlot];
            equipment[secondSlot] = first;
        }

        public void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            IsCivilian = node.Attributes?["civilian"]?.Value?.ToLowerInvariant() == "true";
            foreach (XmlNode child in node.ChildNodes)
            {
                string slot = child.Attributes?["slot"]?.Value;
                if (slot == null || child.Attributes["id"] == null)
                {
                    continue;
                }
                EquipmentIndex index = ParseSlot(slot);
                if (index != EquipmentIndex.None)
                {
                    this[index] = new EquipmentElement(objectManager.ReadObjectReferenceFromXml<ItemObject>("id", child));
                }
            }
        }

        private static EquipmentIndex ParseSlot(string slot)
        {
            if (slot.StartsWith("Item") && int.TryParse(slot.Substring(4), out int weaponSlot) && weaponSlot >= 0 && weaponSlot < (int)EquipmentIndex.NumAllWeaponSlots)
            {
                return (EquipmentIndex)weaponSlot;
            }
            return Enum.TryParse(slot, true, out EquipmentIndex index) ? index : EquipmentIndex.None;
        }
    }
}
