// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.TournamentGames
{
    public class FightTournamentGame
    {
        private MBList<ItemObject> _possibleEliteRewardItemObjectsCache;

        public FightTournamentGame(Town town)
        {
            Town = town;
        }

        public Town Town { get; }

        private void CachePossibleEliteRewardItems()
        {
            if (_possibleEliteRewardItemObjectsCache == null)
            {
                _possibleEliteRewardItemObjectsCache = new MBList<ItemObject>();
            }
        }

        public bool CanNpcJoinTournament(Hero hero, MBList<CharacterObject> participantCharacters, bool considerSkills)
        {
            return hero != null && participantCharacters != null;
        }
    }
}
