// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;

namespace TaleWorlds.CampaignSystem.Encounters
{
    public class TownEncounter : LocationEncounter
    {
        public TownEncounter(Settlement settlement)
            : base(settlement)
        {
        }

        // Opens the location's mission: the town center or an indoor location; the location becomes
        // the one the player last walked in.
        public virtual void CreateAndOpenMissionController(Location nextLocation, Location previousLocation = null, CharacterObject talkToChar = null, string playerSpecialSpawnTag = null)
        {
            Console.WriteLine("[mission] " + Settlement + " " + nextLocation?.StringId + " " + playerSpecialSpawnTag);
            int wallLevel = Settlement.Town?.GetWallLevel() ?? 1;
            if (nextLocation.StringId == "center")
            {
                CampaignMission.OpenTownCenterMission(nextLocation.GetSceneName(wallLevel), nextLocation, talkToChar, wallLevel, playerSpecialSpawnTag);
            }
            else
            {
                CampaignMission.OpenIndoorMission(nextLocation.GetSceneName(wallLevel), wallLevel, nextLocation, talkToChar);
            }
            Campaign.Current.GameMenuManager.PreviousLocation = nextLocation;
        }
    }
}
