// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class MinorFactionsModel : GameModel
    {
        public abstract int MinorFactionHeroLimit { get; }
        public abstract float DailyMinorFactionHeroSpawnChance { get; }
    }
}
