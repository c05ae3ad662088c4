// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    public class MapEventSide
    {
        public MapEventSide(MapEvent mapEvent, BattleSideEnum missionSide)
        {
            MapEvent = mapEvent;
            MissionSide = missionSide;
        }

        public MapEvent MapEvent { get; }

        public BattleSideEnum MissionSide { get; }

        public List<MapEventParty> Parties { get; } = new List<MapEventParty>();

        public MapEventSide OtherSide => MapEvent.GetMapEventSide(MissionSide == BattleSideEnum.Attacker ? BattleSideEnum.Defender : BattleSideEnum.Attacker);

        public PartyBase LeaderParty => Parties.Count > 0 ? Parties[0].Party : null;

        public float CasualtyStrength { get; set; }

        public int GetTotalHealthyTroopCountOfSide()
        {
            return Parties.Sum(p => p.Party.MemberRoster.TotalHealthyCount);
        }
    }
}
