// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class ImageIdentifier
    {
        public ImageIdentifier(CharacterCode characterCode)
        {
            Id = characterCode?.Code ?? string.Empty;
            AdditionalArgs = string.Empty;
        }

        public ImageIdentifier(ItemObject itemObject, string bannerCode = "")
        {
            Id = itemObject?.StringId ?? string.Empty;
            AdditionalArgs = bannerCode ?? string.Empty;
        }

        public ImageIdentifier(Banner banner)
        {
            Id = banner?.Serialize() ?? string.Empty;
            AdditionalArgs = string.Empty;
        }

        public string Id { get; }

        public string AdditionalArgs { get; }
    }
}
