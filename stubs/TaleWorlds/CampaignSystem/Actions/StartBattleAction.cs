// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class StartBattleAction
    {
        // The attacker (and its army) attacks the defender (and its army); a besieging party is
        // fought at its siege camp.
        public static void Apply(PartyBase attackerParty, PartyBase defenderParty)
        {
            var mapEvent = new MapEvent { EventType = defenderParty.MobileParty.BesiegerCamp != null ? MapEvent.BattleTypes.SiegeOutside : MapEvent.BattleTypes.FieldBattle, MapEventSettlement = defenderParty.MobileParty.BesiegedSettlement };
            JoinWithArmy(mapEvent.AttackerSide, attackerParty.MobileParty);
            JoinWithArmy(mapEvent.DefenderSide, defenderParty.MobileParty);
            CampaignEventDispatcher.Instance.OnMapEventStarted(mapEvent, attackerParty, defenderParty);
        }

        // The besiegers (the party and its army, and the parties of its siege camp) attack the
        // walls; the settlement and the parties inside defend.
        public static void ApplyStartAssaultAgainstWalls(MobileParty attackerParty, Settlement settlement)
        {
            var mapEvent = new MapEvent { EventType = MapEvent.BattleTypes.Siege, MapEventSettlement = settlement };
            JoinWithArmy(mapEvent.AttackerSide, attackerParty);
            foreach (MobileParty party in MobileParty.All.Where(p => p.BesiegerCamp != null && p.BesiegerCamp == attackerParty.BesiegerCamp && p.MapEvent == null).ToList())
            {
                party.MapEventSide = mapEvent.AttackerSide;
            }
            JoinWithSettlement(mapEvent.DefenderSide, settlement);
            CampaignEventDispatcher.Instance.OnMapEventStarted(mapEvent, attackerParty.Party, settlement.Party);
        }

        // The settlement's side sallies out against the besiegers (the party and its army).
        public static void ApplyStartSallyOut(Settlement settlement, MobileParty defenderParty)
        {
            var mapEvent = new MapEvent { EventType = MapEvent.BattleTypes.SallyOut, MapEventSettlement = settlement };
            JoinWithSettlement(mapEvent.AttackerSide, settlement);
            JoinWithArmy(mapEvent.DefenderSide, defenderParty);
            CampaignEventDispatcher.Instance.OnMapEventStarted(mapEvent, settlement.Party, defenderParty.Party);
        }

        // The party raids the village; the village defends.
        public static void ApplyStartRaid(MobileParty attackerParty, Settlement settlement)
        {
            var mapEvent = new MapEvent { EventType = MapEvent.BattleTypes.Raid, MapEventSettlement = settlement };
            JoinWithArmy(mapEvent.AttackerSide, attackerParty);
            settlement.Party.MapEventSide = mapEvent.DefenderSide;
            settlement.IsUnderRaid = true;
            CampaignEventDispatcher.Instance.OnMapEventStarted(mapEvent, attackerParty.Party, settlement.Party);
        }

        private static void JoinWithArmy(MapEventSide side, MobileParty party)
        {
            party.MapEventSide = side;
            if (party.Army != null && party.Army.LeaderParty == party)
            {
                foreach (MobileParty member in party.Army.Parties)
                {
                    member.MapEventSide = side;
                }
            }
        }

        private static void JoinWithSettlement(MapEventSide side, Settlement settlement)
        {
            settlement.Party.MapEventSide = side;
            foreach (MobileParty party in settlement.Parties)
            {
                party.MapEventSide = side;
            }
        }
    }
}
