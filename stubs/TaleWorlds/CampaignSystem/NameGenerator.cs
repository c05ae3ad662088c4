// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public class NameGenerator
    {
        public static NameGenerator Current { get; } = new NameGenerator();

        public TextObject GenerateClanName(CultureObject culture, Settlement clanOrigin = null)
        {
            string origin = clanOrigin?.Name?.ToString() ?? culture?.Name?.ToString() ?? "";
            return new TextObject("{=!}House " + origin);
        }
    }
}
