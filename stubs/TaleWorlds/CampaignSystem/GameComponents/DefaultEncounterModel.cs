// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultEncounterModel : GameModel
    {
        public int GetCharacterSergeantScore(Hero hero)
        {
            return hero != null ? 1 : 0;
        }
    }
}
