// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public abstract class ItemComponent
    {
        protected ItemComponent(ItemObject item)
        {
            Item = item;
        }

        public ItemObject Item { get; }

        public ItemModifierGroup ItemModifierGroup { get; private set; }

        public virtual void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            string group = node.Attributes?["modifier_group"]?.Value;
            if (!string.IsNullOrEmpty(group))
            {
                ItemModifierGroup = objectManager.GetObject<ItemModifierGroup>(group)
                    ?? objectManager.RegisterPresumedObject(new ItemModifierGroup { StringId = group });
            }
        }
    }
}
