// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public sealed class Monster : MBObjectBase
    {
        public string MonsterUsage { get; private set; }

        public sbyte HeadLookDirectionBoneIndex { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            MonsterUsage = node.Attributes?["monster_usage"]?.Value;
            string bone = node.Attributes?["head_look_direction_bone"]?.Value;
            if (bone != null && sbyte.TryParse(bone, out sbyte index))
            {
                HeadLookDirectionBoneIndex = index;
            }
        }
    }
}
