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

        public virtual void CreateAndOpenMissionController(Location nextLocation, Location previousLocation = null, CharacterObject talkToChar = null, string playerSpecialSpawnTag = null)
        {
            Console.WriteLine("[mission] " + Settlement + " " + nextLocation?.StringId + " " + playerSpecialSpawnTag);
        }
    }
}
