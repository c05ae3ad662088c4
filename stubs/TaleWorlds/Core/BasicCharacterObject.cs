// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public class BasicCharacterObject : MBObjectBase
    {
        private readonly List<Equipment> _equipments = new List<Equipment>();
        private readonly Equipment _emptyEquipment = new Equipment();

        public virtual TextObject Name { get; protected set; }

        public virtual int Level { get; set; }

        public virtual float Age { get; set; }

        public virtual bool IsFemale { get; set; }

        public virtual bool IsHero { get; protected set; }

        public int Race { get; set; }

        public BasicCultureObject Culture { get; set; }

        public FormationClass DefaultFormationClass { get; protected set; }

        public virtual Equipment Equipment => FirstBattleEquipment;

        public IEnumerable<Equipment> BattleEquipments => _equipments.Where(e => !e.IsCivilian);

        public Equipment FirstBattleEquipment => BattleEquipments.FirstOrDefault() ?? _emptyEquipment;

        public Equipment RandomBattleEquipment
        {
            get
            {
                List<Equipment> battleEquipments = BattleEquipments.ToList();
                return battleEquipments.Count == 0 ? _emptyEquipment : battleEquipments[MBRandom.RandomInt(battleEquipments.Count)];
            }
        }

        public virtual int GetBattleTier()
        {
            if (IsHero)
            {
                return 7;
            }
            return Math.Min(Math.Max((int)Math.Ceiling((Level - 5f) / 5f), 0), 7);
        }

        public virtual FormationClass GetFormationClass()
        {
            return DefaultFormationClass;
        }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            Level = int.TryParse(node.Attributes?["level"]?.Value, out int level) ? level : 1;
            Age = float.TryParse(node.Attributes?["age"]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float age) ? age : 18f;
            IsFemale = node.Attributes?["is_female"]?.Value?.ToLowerInvariant() == "true";
            IsHero = node.Attributes?["is_hero"]?.Value?.ToLowerInvariant() == "true";
            string race = node.Attributes?["race"]?.Value;
            Race = race == null ? 0 : int.TryParse(race, out int raceIndex) ? raceIndex : FaceGen.GetRaceOrDefault(race);
            Culture = objectManager.ReadObjectReferenceFromXml<BasicCultureObject>("culture", node);
            DefaultFormationClass = Enum.TryParse(node.Attributes?["default_group"]?.Value, true, out FormationClass formationClass) ? formationClass : FormationClass.Infantry;
            _equipments.Clear();
            foreach (XmlNode child in node.ChildNodes)
            {
                IEnumerable<XmlNode> rosters = child.Name == "Equipments" || child.Name == "equipments" ? child.ChildNodes.Cast<XmlNode>() : new[] { child };
                foreach (XmlNode roster in rosters)
                {
                    if (roster.Name == "EquipmentRoster" || roster.Name == "equipmentRoster" || roster.Name == "equipmentSet")
                    {
                        Equipment equipment = new Equipment();
                        equipment.Deserialize(objectManager, roster);
                        _equipments.Add(equipment);
                    }
                }
            }
        }
    }
}
