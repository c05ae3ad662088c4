// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class BannerCode
    {
        private BannerCode(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public static BannerCode CreateFrom(Banner banner)
        {
            return new BannerCode(banner?.Serialize() ?? string.Empty);
        }
    }
}
