// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Xml;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace SandBox
{
    // A round stretch of the map with a terrain of its own (a ford), as the world file marks it:
    // its terrain, centre, radius and ground height.
    public class TerrainArea : MBObjectBase
    {
        public TerrainType TerrainType { get; private set; }

        public Vec2 Position2D { get; private set; }

        public float Radius { get; private set; }

        public float Height { get; private set; }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            TerrainType = (TerrainType)Enum.Parse(typeof(TerrainType), node.Attributes["terrain"].Value);
            Position2D = new Vec2(XmlConvert.ToSingle(node.Attributes["posX"].Value), XmlConvert.ToSingle(node.Attributes["posY"].Value));
            Radius = XmlConvert.ToSingle(node.Attributes["radius"].Value);
            Height = XmlConvert.ToSingle(node.Attributes["height"].Value);
        }
    }
}
