// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core.ImageIdentifiers
{
    public class ItemImageIdentifier : ImageIdentifier
    {
        public ItemImageIdentifier(ItemObject itemObject, string bannerCode = "")
            : base(itemObject, bannerCode)
        {
        }
    }
}
