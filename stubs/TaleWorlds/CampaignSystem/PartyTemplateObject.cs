// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class PartyTemplateObject : MBObjectBase
    {
        public List<PartyTemplateStack> Stacks { get; } = new List<PartyTemplateStack>();

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Stacks.Clear();
            foreach (XmlNode child in node.SelectNodes(".//PartyTemplateStack"))
            {
                CharacterObject troop = objectManager.ReadObjectReferenceFromXml<CharacterObject>("troop", child);
                int.TryParse(child.Attributes?["min_value"]?.Value, out int minValue);
                int.TryParse(child.Attributes?["max_value"]?.Value, out int maxValue);
                Stacks.Add(new PartyTemplateStack(troop, minValue, maxValue));
            }
        }
    }
}
