// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class CultureObject : BasicCultureObject
    {
        public TextObject Name { get; private set; } = TextObject.Empty;

        public string BodyPropertiesValue { get; private set; }

        public CharacterObject BasicTroop { get; private set; }

        public CharacterObject EliteBasicTroop { get; private set; }

        public PartyTemplateObject DefaultPartyTemplate { get; private set; }

        public CharacterObject MilitiaArcher { get; private set; }

        public CharacterObject MilitiaSpearman { get; private set; }

        public CharacterObject MilitiaVeteranArcher { get; private set; }

        public CharacterObject MilitiaVeteranSpearman { get; private set; }

        public MBList<CharacterObject> NotableAndWandererTemplates { get; } = new MBList<CharacterObject>();

        /// <summary>
        /// This stub reads only the name and these troop, militia and party template references;
        /// the game's culture deserializer also reads further culture data from the same node, such
        /// as name lists.
        /// </summary>
        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            BasicTroop = objectManager.ReadObjectReferenceFromXml<CharacterObject>("basic_troop", node);
            EliteBasicTroop = objectManager.ReadObjectReferenceFromXml<CharacterObject>("elite_basic_troop", node);
            DefaultPartyTemplate = objectManager.ReadObjectReferenceFromXml<PartyTemplateObject>("default_party_template", node);
            MilitiaArcher = objectManager.ReadObjectReferenceFromXml<CharacterObject>("militia_archer", node);
            MilitiaSpearman = objectManager.ReadObjectReferenceFromXml<CharacterObject>("militia_spearman", node);
            MilitiaVeteranArcher = objectManager.ReadObjectReferenceFromXml<CharacterObject>("militia_veteran_archer", node);
            MilitiaVeteranSpearman = objectManager.ReadObjectReferenceFromXml<CharacterObject>("militia_veteran_spearman", node);
            foreach (XmlNode template in node.SelectNodes("notable_and_wanderer_templates/template"))
            {
                NotableAndWandererTemplates.Add(objectManager.ReadObjectReferenceFromXml<CharacterObject>("name", template));
            }
        }

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
