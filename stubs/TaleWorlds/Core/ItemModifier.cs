// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Globalization;
using System.Xml;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public sealed class ItemModifier : MBObjectBase
    {
        public TextObject Name { get; private set; }

        public ItemQuality ItemQuality { get; private set; }

        public float PriceMultiplier { get; private set; } = 1f;

        internal float LootDropScore { get; private set; } = 1f;

        internal float ProductionDropScore { get; private set; } = 1f;

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            ItemQuality = Enum.TryParse(node.Attributes?["quality"]?.Value, true, out ItemQuality quality) ? quality : ItemQuality.Common;
            PriceMultiplier = ReadFloat(node, "price_factor", 1f);
            LootDropScore = ReadFloat(node, "loot_drop_score", 1f);
            ProductionDropScore = ReadFloat(node, "production_drop_score", 1f);
            string group = node.Attributes?["modifier_group"]?.Value;
            if (!string.IsNullOrEmpty(group))
            {
                ItemModifierGroup modifierGroup = objectManager.GetObject<ItemModifierGroup>(group)
                    ?? objectManager.RegisterPresumedObject(new ItemModifierGroup { StringId = group });
                modifierGroup.AddItemModifier(this);
            }
        }

        private static float ReadFloat(XmlNode node, string attribute, float defaultValue)
        {
            return float.TryParse(node.Attributes?[attribute]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }
    }
}
