// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public sealed class ItemObject : MBObjectBase
    {
        public enum ItemTypeEnum
        {
            Invalid,
            Horse,
            OneHandedWeapon,
            TwoHandedWeapon,
            Polearm,
            Arrows,
            Bolts,
            Shield,
            Bow,
            Crossbow,
            Thrown,
            Goods,
            HeadArmor,
            BodyArmor,
            LegArmor,
            HandArmor,
            Pistol,
            Musket,
            Bullets,
            Animal,
            Book,
            ChestArmor,
            Cape,
            HorseHarness,
            Banner
        }

        public TextObject Name { get; private set; }

        public ItemTypeEnum Type { get; private set; }

        public int Value { get; private set; }

        public float Weight { get; private set; }

        public int Difficulty { get; private set; }

        public int Tier { get; private set; } = 1;

        public BasicCultureObject Culture { get; private set; }

        public ItemCategory ItemCategory { get; private set; }

        public SkillObject RelevantSkill { get; private set; }

        public ItemComponent ItemComponent { get; private set; }

        public WeaponComponent WeaponComponent => ItemComponent as WeaponComponent;

        public ArmorComponent ArmorComponent => ItemComponent as ArmorComponent;

        public HorseComponent HorseComponent => ItemComponent as HorseComponent;

        public bool HasWeaponComponent => WeaponComponent != null;

        public bool HasArmorComponent => ArmorComponent != null;

        public bool HasHorseComponent => HorseComponent != null;

        public bool HasBannerComponent => Type == ItemTypeEnum.Banner;

        public bool HasSaddleComponent => Type == ItemTypeEnum.HorseHarness && !HasArmorComponent;

        public bool IsMountable => HasHorseComponent && HorseComponent.IsRideable;

        public WeaponComponentData PrimaryWeapon => WeaponComponent?.PrimaryWeapon;

        public MBReadOnlyList<WeaponComponentData> Weapons => WeaponComponent?.Weapons;

        public WeaponComponentData GetWeaponWithUsageIndex(int usageIndex)
        {
            MBReadOnlyList<WeaponComponentData> weapons = Weapons;
            return weapons != null && usageIndex >= 0 && usageIndex < weapons.Count ? weapons[usageIndex] : null;
        }

        public static ItemObject GetItemFromWeaponKind(int id)
        {
            return MBObjectManager.Instance.GetObjectTypeList<ItemObject>().ElementAtOrDefault(id);
        }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            Type = Enum.TryParse(node.Attributes?["Type"]?.Value, true, out ItemTypeEnum type) ? type : ItemTypeEnum.Invalid;
            Value = int.TryParse(node.Attributes?["value"]?.Value, out int value) ? value : 0;
            Weight = float.TryParse(node.Attributes?["weight"]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float weight) ? weight : 0f;
            Difficulty = int.TryParse(node.Attributes?["difficulty"]?.Value, out int difficulty) ? difficulty : 0;
            Tier = int.TryParse(node.Attributes?["tier"]?.Value, out int tier) ? tier : 1;
            Culture = objectManager.ReadObjectReferenceFromXml<BasicCultureObject>("culture", node);
            ItemCategory = objectManager.ReadObjectReferenceFromXml<ItemCategory>("item_category", node);
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "ItemComponent")
                {
                    continue;
                }
                foreach (XmlNode componentNode in child.ChildNodes)
                {
                    ItemComponent component = ItemComponent;
                    if (componentNode.Name == "Weapon")
                    {
                        component = component as WeaponComponent ?? new WeaponComponent(this);
                    }
                    else if (componentNode.Name == "Armor")
                    {
                        component = new ArmorComponent(this);
                    }
                    else if (componentNode.Name == "Horse")
                    {
                        component = new HorseComponent(this);
                    }
                    else
                    {
                        continue;
                    }
                    component.Deserialize(objectManager, componentNode);
                    ItemComponent = component;
                }
            }
            RelevantSkill = GetDefaultRelevantSkill(Type);
        }

        private static SkillObject GetDefaultRelevantSkill(ItemTypeEnum type)
        {
            switch (type)
            {
                case ItemTypeEnum.OneHandedWeapon:
                    return DefaultSkills.OneHanded;
                case ItemTypeEnum.TwoHandedWeapon:
                    return DefaultSkills.TwoHanded;
                case ItemTypeEnum.Polearm:
                    return DefaultSkills.Polearm;
                case ItemTypeEnum.Horse:
                    return DefaultSkills.Riding;
                // Bows, crossbows and thrown items get a null skill here, whereas in the game
                // their relevant skill is Bow, Crossbow or Throwing.
                default:
                    return null;
            }
        }
    }
}
