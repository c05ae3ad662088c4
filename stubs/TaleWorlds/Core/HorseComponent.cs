// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public class HorseComponent : ItemComponent
    {
        public HorseComponent(ItemObject item)
            : base(item)
        {
        }

        public Monster Monster { get; private set; }

        public bool IsRideable { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Monster = objectManager.ReadObjectReferenceFromXml<Monster>("monster", node);
            IsRideable = node.Attributes?["is_mountable"]?.Value?.ToLowerInvariant() != "false";
        }
    }
}
