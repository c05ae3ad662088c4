// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Xml;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;


namespace TaleWorlds.Core
{
    public class WeaponComponent : ItemComponent
    {
        private readonly List<WeaponComponentData> _weapons = new List<WeaponComponentData>();

        public WeaponComponent(ItemObject item)
            : base(item)
        {
        }

        /// <summary>
        /// Each read builds a fresh copy of the stored list here, so adding to or clearing the
        /// result leaves the component unchanged; the game hands back its own stored list.
        /// </summary>
        public MBReadOnlyList<WeaponComponentData> Weapons => new MBReadOnlyList<WeaponComponentData>(_weapons);

        public WeaponComponentData PrimaryWeapon => _weapons.Count > 0 ? _weapons[0] : null;

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            WeaponClass weaponClass = Enum.TryParse(node.Attributes?["weapon_class"]?.Value, true, out WeaponClass parsed) ? parsed : WeaponClass.Undefined;
            WeaponFlags flags = 0;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "WeaponFlags" || child.Attributes == null)
                {
                    continue;
                }
                foreach (XmlAttribute attribute in child.Attributes)
                {
                    if (attribute.Value.ToLowerInvariant() == "true" && Enum.TryParse(attribute.Name, true, out WeaponFlags flag))
                    {
                        flags |= flag;
                    }
                }
            }
            WeaponComponentData data = new WeaponComponentData(Item, weaponClass, flags);
            data.Deserialize(node);
            _weapons.Add(data);
        }
    }
}
