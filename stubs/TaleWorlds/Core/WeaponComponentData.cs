// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;

namespace TaleWorlds.Core
{
    public class WeaponComponentData
    {
        public WeaponComponentData(ItemObject item, WeaponClass weaponClass = WeaponClass.Undefined, WeaponFlags weaponFlags = 0)
        {
            Item = item;
            WeaponClass = weaponClass;
            WeaponFlags = weaponFlags;
        }

        public ItemObject Item { get; }

        public WeaponClass WeaponClass { get; }

        public WeaponFlags WeaponFlags { get; private set; }

        public string ItemUsage { get; private set; }

        public int Accuracy { get; private set; }

        public int MissileSpeed { get; private set; }

        public int ThrustDamage { get; private set; }

        public int ThrustSpeed { get; private set; }

        public bool IsPolearm => WeaponClass == WeaponClass.OneHandedPolearm || WeaponClass == WeaponClass.TwoHandedPolearm || WeaponClass == WeaponClass.LowGripPolearm;

        internal void Deserialize(XmlNode node)
        {
            ItemUsage = node.Attributes?["item_usage"]?.Value;
            Accuracy = ReadInt(node, "accuracy");
            MissileSpeed = ReadInt(node, "missile_speed");
            ThrustDamage = ReadInt(node, "thrust_damage");
            ThrustSpeed = ReadInt(node, "thrust_speed");
        }

        private static int ReadInt(XmlNode node, string attribute)
        {
            return int.TryParse(node.Attributes?[attribute]?.Value, out int value) ? value : 0;
        }
    }
}
