// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.Core
{
    public struct EquipmentElement
    {
        /// <summary>
        /// cosmeticItem and isQuestItem are dropped in this stub, while the game's EquipmentElement
        /// keeps both on the element.
        /// </summary>
        public EquipmentElement(ItemObject item, ItemModifier itemModifier = null, ItemObject cosmeticItem = null, bool isQuestItem = false)
        {
            Item = item;
            ItemModifier = itemModifier;
        }

        public EquipmentElement(EquipmentElement other)
        {
            this = other;
        }

        public ItemObject Item { get; private set; }

        public ItemModifier ItemModifier { get; private set; }

        public void SetModifier(ItemModifier itemModifier)
        {
            ItemModifier = itemModifier;
        }

        public TextObject GetModifiedItemName()
        {
            if (Item == null)
            {
                return TextObject.Empty;
            }
            if (ItemModifier?.Name == null)
            {
                return Item.Name;
            }
            TextObject name = ItemModifier.Name.CopyTextObject();
            name.SetTextVariable("ITEMNAME", Item.Name);
            return name;
        }
    }
}
