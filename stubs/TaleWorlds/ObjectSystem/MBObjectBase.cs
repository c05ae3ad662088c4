// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;

namespace TaleWorlds.ObjectSystem
{
    public abstract class MBObjectBase
    {
        protected MBObjectBase()
        {
        }

        protected MBObjectBase(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; set; }

        public MBGUID Id { get; set; }

        public virtual void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            string id = node.Attributes?["id"]?.Value;
            if (id != null)
            {
                StringId = id;
            }
        }
    }
}
