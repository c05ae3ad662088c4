// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Xml;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Settlements.Workshops
{
    public class WorkshopType : MBObjectBase
    {
        public class Production
        {
            public List<(ItemCategory, int)> Inputs { get; } = new List<(ItemCategory, int)>();

            public List<(ItemCategory, int)> Outputs { get; } = new List<(ItemCategory, int)>();
        }

        public TextObject Name { get; private set; } = TextObject.Empty;

        public List<Production> Productions { get; } = new List<Production>();

        // The character who works in a workshop of this type.
        internal CharacterObject Worker { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            Worker = objectManager.ReadObjectReferenceFromXml<CharacterObject>("worker", node);
            Productions.Clear();
            foreach (XmlNode productionNode in node.SelectNodes("Production"))
            {
                var production = new Production();
                foreach (XmlNode input in productionNode.SelectNodes(".//Input"))
                {
                    int.TryParse(input.Attributes?["input_count"]?.Value, out int count);
                    production.Inputs.Add((objectManager.ReadObjectReferenceFromXml<ItemCategory>("input_category", input), count));
                }
                foreach (XmlNode output in productionNode.SelectNodes(".//Output"))
                {
                    int.TryParse(output.Attributes?["output_count"]?.Value, out int count);
                    production.Outputs.Add((objectManager.ReadObjectReferenceFromXml<ItemCategory>("output", output), count));
                }
                Productions.Add(production);
            }
        }
    }
}
