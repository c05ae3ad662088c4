// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    public class MapEvent
    {
        public enum BattleTypes
        {
            None,
            FieldBattle,
            Raid,
            RaidCaravan,
            Siege,
            Hideout,
            SallyOut,
            SiegeOutside,
            FortificationAssault
        }

        public enum PowerCalculationContext
        {
            Default,
            FieldBattle,
            Siege
        }

        public MapEvent()
        {
            AttackerSide = new MapEventSide(this, BattleSideEnum.Attacker);
            DefenderSide = new MapEventSide(this, BattleSideEnum.Defender);
        }

        public static MapEvent PlayerMapEvent { get; set; }

        public BattleTypes EventType { get; set; }

        public Settlement MapEventSettlement { get; set; }

        public MapEventSide AttackerSide { get; }

        public MapEventSide DefenderSide { get; }

        public BattleSideEnum PlayerSide { get; set; } = BattleSideEnum.Attacker;

        public BattleSideEnum WinningSide { get; set; } = BattleSideEnum.None;

        public MapEventSide Winner => WinningSide == BattleSideEnum.None ? null : GetMapEventSide(WinningSide);

        public bool IsFinished { get; set; }

        public bool IsPlayerSimulation { get; set; }

        public bool IsFieldBattle => EventType == BattleTypes.FieldBattle;

        public bool IsSiegeAssault => EventType == BattleTypes.Siege;

        public IEnumerable<PartyBase> InvolvedParties => AttackerSide.Parties.Concat(DefenderSide.Parties).Select(p => p.Party);

        // One round of the host's battle simulation: a troop of each side strikes the other side.
        internal void SimulateBattleRound()
        {
            AttackerSide.SimulateHitOn(DefenderSide);
            DefenderSide.SimulateHitOn(AttackerSide);
        }

        public MapEventSide GetMapEventSide(BattleSideEnum side)
        {
            return side == BattleSideEnum.Attacker ? AttackerSide : DefenderSide;
        }

        public List<MapEventParty> PartiesOnSide(BattleSideEnum side)
        {
            return GetMapEventSide(side).Parties;
        }

        public int GetNumberOfInvolvedMen(BattleSideEnum side)
        {
            return GetMapEventSide(side).GetTotalHealthyTroopCountOfSide();
        }

        public bool HasTroopsOnBothSides()
        {
            return AttackerSide.GetTotalHealthyTroopCountOfSide() > 0 && DefenderSide.GetTotalHealthyTroopCountOfSide() > 0;
        }

        private bool IsPlayerSergeant()
        {
            return PlayerMapEvent == this && GetMapEventSide(PlayerSide).LeaderParty != PartyBase.MainParty;
        }

        private TroopRoster GetMemberRosterReceivingLootShare(PartyBase party)
        {
            return _memberLootShares.TryGetValue(party, out var roster) ? roster : _memberLootShares[party] = new TroopRoster();
        }

        private TroopRoster GetPrisonerRosterReceivingLootShare(PartyBase party)
        {
            return _prisonerLootShares.TryGetValue(party, out var roster) ? roster : _prisonerLootShares[party] = new TroopRoster();
        }

        private ItemRoster GetItemRosterReceivingLootShare(PartyBase party)
        {
            return _itemLootShares.TryGetValue(party, out var roster) ? roster : _itemLootShares[party] = new ItemRoster();
        }

        private readonly Dictionary<PartyBase, TroopRoster> _memberLootShares = new Dictionary<PartyBase, TroopRoster>();

        private readonly Dictionary<PartyBase, TroopRoster> _prisonerLootShares = new Dictionary<PartyBase, TroopRoster>();

        private readonly Dictionary<PartyBase, ItemRoster> _itemLootShares = new Dictionary<PartyBase, ItemRoster>();
    }
}
