// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Globalization;
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public sealed class BladeData : MBObjectBase
    {
        public float SwingDamageFactor { get; private set; }

        public float ThrustDamageFactor { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode childNode)
        {
            base.Deserialize(objectManager, childNode);
            foreach (XmlNode node in childNode.ChildNodes)
            {
                float.TryParse(node.Attributes?["damage_factor"]?.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out float factor);
                if (node.Name == "Swing")
                {
                    SwingDamageFactor = factor;
                }
                else if (node.Name == "Thrust")
                {
                    ThrustDamageFactor = factor;
                }
            }
        }
    }
}
