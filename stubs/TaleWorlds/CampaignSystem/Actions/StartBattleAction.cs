// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class StartBattleAction
    {
        public static void ApplyStartAssaultAgainstWalls(MobileParty attackerParty, Settlement settlement)
        {
            Start(attackerParty.Party, settlement.Party, settlement, MapEvent.BattleTypes.Siege);
        }

        public static void ApplyStartSallyOut(Settlement settlement, MobileParty defenderParty)
        {
            MobileParty besieger = settlement.SiegeEvent?.BesiegerCamp?.LeaderParty;
            Start(defenderParty.Party, besieger?.Party ?? settlement.Party, settlement, MapEvent.BattleTypes.SallyOut);
        }

        private static void Start(PartyBase attacker, PartyBase defender, Settlement settlement, MapEvent.BattleTypes type)
        {
            var mapEvent = new MapEvent { EventType = type, MapEventSettlement = settlement };
            Join(mapEvent, mapEvent.AttackerSide, attacker);
            Join(mapEvent, mapEvent.DefenderSide, defender);
            if (attacker == PartyBase.MainParty || defender == PartyBase.MainParty)
            {
                MapEvent.PlayerMapEvent = mapEvent;
                mapEvent.PlayerSide = attacker == PartyBase.MainParty ? BattleSideEnum.Attacker : BattleSideEnum.Defender;
            }
            CampaignEventDispatcher.Instance.OnMapEventStarted(mapEvent, attacker, defender);
        }

        private static void Join(MapEvent mapEvent, MapEventSide side, PartyBase party)
        {
            if (party == null)
            {
                return;
            }
            side.Parties.Add(new MapEventParty(party));
            if (party.MobileParty != null)
            {
                party.MobileParty.MapEvent = mapEvent;
                party.MobileParty.MapEventSide = side;
            }
        }
    }
}
