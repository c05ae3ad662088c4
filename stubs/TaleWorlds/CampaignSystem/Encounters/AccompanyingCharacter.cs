// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements.Locations;

namespace TaleWorlds.CampaignSystem.Encounters
{
    public class AccompanyingCharacter
    {
        public AccompanyingCharacter(LocationCharacter locationCharacter, bool isFollowingPlayerAtMissionStart = false)
        {
            LocationCharacter = locationCharacter;
            IsFollowingPlayerAtMissionStart = isFollowingPlayerAtMissionStart;
        }

        public LocationCharacter LocationCharacter { get; }

        public bool IsFollowingPlayerAtMissionStart { get; set; }
    }
}
