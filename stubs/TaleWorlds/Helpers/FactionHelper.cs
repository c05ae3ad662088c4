// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;

namespace Helpers
{
    public static class FactionHelper
    {
        public static TextObject GenerateClanNameforPlayer()
        {
            return new TextObject("{=!}" + (Hero.MainHero?.Name?.ToString() ?? "Player") + " Clan");
        }
    }
}
