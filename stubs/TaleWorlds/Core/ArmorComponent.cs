// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public class ArmorComponent : ItemComponent
    {
        public enum ArmorMaterialTypes
        {
            None,
            Cloth,
            Leather,
            Chainmail,
            Plate
        }

        public ArmorComponent(ItemObject item)
            : base(item)
        {
        }

        public int HeadArmor { get; private set; }

        public int BodyArmor { get; private set; }

        public int ArmArmor { get; private set; }

        public int LegArmor { get; private set; }

        public ArmorMaterialTypes MaterialType { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            HeadArmor = ReadInt(node, "head_armor");
            BodyArmor = ReadInt(node, "body_armor");
            ArmArmor = ReadInt(node, "arm_armor");
            LegArmor = ReadInt(node, "leg_armor");
            string material = node.Attributes?["material_type"]?.Value;
            MaterialType = Enum.TryParse(material, true, out ArmorMaterialTypes type) ? type : ArmorMaterialTypes.None;
        }

        private static int ReadInt(XmlNode node, string attribute)
        {
            return int.TryParse(node.Attributes?[attribute]?.Value, out int value) ? value : 0;
        }
    }
}
