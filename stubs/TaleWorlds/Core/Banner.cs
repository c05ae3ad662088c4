// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class Banner
    {
        private readonly string _bannerKey;

        public Banner(string bannerKey)
        {
            _bannerKey = bannerKey ?? string.Empty;
        }

        public string Serialize()
        {
            return _bannerKey;
        }
    }
}
