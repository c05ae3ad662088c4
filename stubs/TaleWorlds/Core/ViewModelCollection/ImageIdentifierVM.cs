// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.Core.ViewModelCollection
{
    public class ImageIdentifierVM : ViewModel
    {
        public ImageIdentifierVM(ItemObject itemObject, string bannerCode = "")
        {
            Id = itemObject?.StringId;
            AdditionalArgs = bannerCode;
        }

        public ImageIdentifierVM(BannerCode bannerCode, bool nineGrid = false)
        {
            Id = bannerCode?.Code;
            AdditionalArgs = nineGrid ? "ninegrid" : string.Empty;
        }

        public string Id { get; set; }

        public string AdditionalArgs { get; set; }
    }
}
