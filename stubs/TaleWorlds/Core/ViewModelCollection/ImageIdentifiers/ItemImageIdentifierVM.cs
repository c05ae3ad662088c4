// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core.ViewModelCollection.ImageIdentifiers
{
    public class ItemImageIdentifierVM : ImageIdentifierVM
    {
        public ItemImageIdentifierVM(ItemObject itemObject, string bannerCode = "")
            : base(itemObject, bannerCode)
        {
        }
    }
}
