// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    // A smithing part; a blade's part carries its blade data.
    public sealed class CraftingPiece : MBObjectBase
    {
        public BladeData BladeData { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            XmlNode bladeNode = node.SelectSingleNode("BladeData");
            if (bladeNode != null)
            {
                BladeData = new BladeData();
                BladeData.Deserialize(objectManager, bladeNode);
            }
        }
    }
}
