// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class CharacterObject : BasicCharacterObject
    {
        private static int _copyCount;

        public static MBReadOnlyList<CharacterObject> All => MBObjectManager.Instance.GetObjectTypeList<CharacterObject>();

        public static CharacterObject PlayerCharacter { get; set; }

        public static CharacterObject OneToOneConversationCharacter { get; set; }

        public Hero HeroObject { get; set; }

        public override TextObject Name => HeroObject != null ? HeroObject.Name : base.Name;

        internal TextObject BaseName => base.Name;

        internal float BaseAge => base.Age;

        public override bool IsHero => HeroObject != null || base.IsHero;

        public override float Age
        {
            get => HeroObject != null ? HeroObject.Age : base.Age;
            set => base.Age = value;
        }

        public new CultureObject Culture
        {
            get => base.Culture as CultureObject;
            set => base.Culture = value;
        }

        public Occupation Occupation { get; set; }

        public bool IsSoldier => !IsHero && Occupation == Occupation.NotAssigned;

        public int Tier => GetBattleTier();

        public int TroopWage => IsHero ? 2 + Level * 2 : 2 + Tier * 4;

        public CharacterObject[] UpgradeTargets { get; set; } = new CharacterObject[0];

        public ItemCategory UpgradeRequiresItemFromCategory { get; set; }

        public void UpdatePlayerCharacterBodyProperties(BodyProperties properties, int race, bool isFemale)
        {
            Race = race;
            IsFemale = isFemale;
            if (HeroObject != null)
            {
                HeroObject.BodyProperties = properties;
                HeroObject.IsFemale = isFemale;
            }
        }

        public static CharacterObject Find(string idString)
        {
            return MBObjectManager.Instance.GetObject<CharacterObject>(idString);
        }

        public static CharacterObject CreateFrom(CharacterObject character)
        {
            _copyCount++;
            var copy = new CharacterObject();
            copy.StringId = character.StringId + "_copy_" + _copyCount;
            copy.Level = character.Level;
            copy.Age = character.Age;
            copy.IsFemale = character.IsFemale;
            copy.Race = character.Race;
            copy.Culture = character.Culture;
            copy.Occupation = character.Occupation;
            copy.UpgradeTargets = character.UpgradeTargets;
            return MBObjectManager.Instance.RegisterObject(copy);
        }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            if (System.Enum.TryParse(node.Attributes?["occupation"]?.Value, true, out Occupation occupation))
            {
                Occupation = occupation;
            }
            var targets = new List<CharacterObject>();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "upgrade_targets")
                {
                    targets.AddRange(child.ChildNodes.Cast<XmlNode>().Select(t => objectManager.ReadObjectReferenceFromXml<CharacterObject>("id", t)).Where(t => t != null));
                }
            }
            UpgradeTargets = targets.ToArray();
            UpgradeRequiresItemFromCategory = objectManager.ReadObjectReferenceFromXml<ItemCategory>("upgrade_requires", node);
        }
    }
}
