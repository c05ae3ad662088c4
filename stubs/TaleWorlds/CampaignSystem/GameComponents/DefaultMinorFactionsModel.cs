// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultMinorFactionsModel : MinorFactionsModel
    {
        public override int MinorFactionHeroLimit => 4;

        public override float DailyMinorFactionHeroSpawnChance => 0;
    }
}
