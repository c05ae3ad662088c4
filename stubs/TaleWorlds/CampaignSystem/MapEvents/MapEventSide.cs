// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    public class MapEventSide
    {
        private int _damageTaken;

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

        // The side's healthy men strike in turn (the strike's place among them; a place past them is no
        // strike), each at the other side's last standing troop; each 100 damage a side takes wounds one
        // of its troops. Returns what happened and how many were wounded.
        internal (string, int) SimulateHitOn(MapEventSide struckSide, int strike)
        {
            var strikers = Parties.Select(p => p.Party).SelectMany(p => p.MemberRoster.Where(e => e.Number > e.WoundedNumber).Select(e => (Party: p, e.Character, Healthy: e.Number - e.WoundedNumber))).ToList();
            PartyBase struckParty = struckSide.Parties.Select(p => p.Party).LastOrDefault(p => p.MemberRoster.TotalHealthyCount > 0);
            int place = strike;
            (PartyBase strikerParty, CharacterObject striker, int _) = strikers.SkipWhile(s => (place -= s.Healthy) >= 0).FirstOrDefault();
            if (strikerParty == null || struckParty == null)
            {
                return (null, 0);
            }
            CharacterObject struck = struckParty.MemberRoster.Last(e => e.Number > e.WoundedNumber).Character;
            CombatSimulationModel model = Campaign.Current.Models.CombatSimulationModel;
            (float defenderAdvantage, float attackerAdvantage) = model.GetBattleAdvantage(struckSide.MissionSide == BattleSideEnum.Defender ? struckParty : strikerParty,
                struckSide.MissionSide == BattleSideEnum.Defender ? strikerParty : struckParty, MapEvent.EventType, MapEvent.MapEventSettlement);
            int damage = model.SimulateHit(striker, struck, strikerParty, struckParty, MissionSide == BattleSideEnum.Attacker ? attackerAdvantage : defenderAdvantage, MapEvent);
            struckSide._damageTaken += damage;
            int wounded = 0;
            // Damage pools on the side across strikes, and each full 100 wounds one healthy troop
            // of the struck party, so 130 pooled damage wounds one troop and keeps 30. This stub
            // never kills; the game compares a hit to the struck troop's hit points and may kill
            // it.
            for (; struckSide._damageTaken >= 100 && struckParty.MemberRoster.TotalHealthyCount > 0; struckSide._damageTaken -= 100, wounded++)
            {
                struckParty.MemberRoster.AddToCounts(struckParty.MemberRoster.Last(e => e.Number > e.WoundedNumber).Character, 0, false, 1);
            }
            return (striker.Name + " of " + strikerParty.Name + " strikes " + struck.Name + " of " + struckParty.Name + " for " + damage, wounded);
        }

        public int GetTotalHealthyTroopCountOfSide()
        {
            return Parties.Sum(p => p.Party.MemberRoster.TotalHealthyCount);
        }
    }
}
