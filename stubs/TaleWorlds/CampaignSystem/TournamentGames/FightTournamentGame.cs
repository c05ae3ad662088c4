// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.TournamentGames
{
    public class FightTournamentGame
    {
        private MBList<ItemObject> _possibleEliteRewardItemObjectsCache;

        // The tournament's prize is the most valuable of the elite reward items (arms and armour of
        // tier 4 and above).
        public FightTournamentGame(Town town)
        {
            Town = town;
            CachePossibleEliteRewardItems();
            Prize = _possibleEliteRewardItemObjectsCache.OrderByDescending(i => i.Value).FirstOrDefault();
        }

        public Town Town { get; }

        public ItemObject Prize { get; }

        private void CachePossibleEliteRewardItems()
        {
            if (_possibleEliteRewardItemObjectsCache == null)
            {
                _possibleEliteRewardItemObjectsCache = new MBList<ItemObject>(MBObjectManager.Instance.GetObjectTypeList<ItemObject>()
                    .Where(i => i.Tier >= 4 && i.Type != ItemObject.ItemTypeEnum.Horse && i.Type != ItemObject.ItemTypeEnum.Goods));
            }
        }

        public bool CanNpcJoinTournament(Hero hero, MBList<CharacterObject> participantCharacters, bool considerSkills)
        {
            return hero != null && participantCharacters != null;
        }
    }
}
