// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using Helpers;
using TaleWorlds.CampaignSystem.Actions;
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

        // The battle is over: the winners' parties contributed their men and share the losers' items,
        // leading heroes (taken as prisoners) and prisoners (freed) and get their plundered gold; the
        // battle's events fire, a raid the attackers won is completed, a siege battle ends its siege,
        // and the parties leave the battle.
        public void FinishBattle(BattleSideEnum winningSide)
        {
            // The walls of a town won by the player's side: its defenders hold the lord's hall,
            // fought for with the troops the player chooses, twenty at most.
            if (PlayerMapEvent == this && IsSiegeAssault && winningSide == BattleSideEnum.Attacker && PlayerSide == winningSide && MapEventSettlement.IsTown)
            {
                MapEventSettlement.CurrentSiegeState = Settlement.SiegeState.InTheLordsHall;
                var fullRoster = new TroopRoster();
                fullRoster.Add(PartyBase.MainParty.MemberRoster);
                Campaign.Current.CurrentMenuContext?.OpenTroopSelection(fullRoster, MobilePartyHelper.GetStrongestAndPriorTroops(fullRoster.ToFlattenedRoster(), 20, true), troop => true, troops => { }, 20);
                MapEventSettlement.CurrentSiegeState = Settlement.SiegeState.OnTheWalls;
            }
            WinningSide = winningSide;
            IsFinished = true;
            foreach (MapEventParty party in AttackerSide.Parties.Concat(DefenderSide.Parties))
            {
                // Contribution here is only the healthy head count a winning party started with,
                // and losers get 0; in the game, contribution builds up from what a party does
                // during the battle.
                party.ContributionToBattle = party.Party.Side == winningSide ? party.HealthyManCountAtStart : 0;
            }
            var lootCollector = new LootCollector();
            foreach (PartyBase loser in Winner.OtherSide.Parties.Select(p => p.Party).Where(p => p.IsMobile))
            {
                foreach (ItemRosterElement element in loser.ItemRoster)
                {
                    lootCollector.LootedItems.Add(element);
                }
                if (loser.LeaderHero != null)
                {
                    lootCollector.LootedPrisoners.AddToCounts(loser.LeaderHero.CharacterObject, 1);
                }
                lootCollector.LootedMembers.Add(loser.PrisonRoster);
                loser.PrisonRoster.Clear();
            }
            foreach (MapEventParty winner in Winner.Parties)
            {
                // Each winner takes an equal share, 1 divided by the number of winning parties
                // (three winners get a third each), whatever its ContributionToBattle; the game
                // weighs shares by each party's part of its side's total contribution.
                lootCollector.GiveShareOfLootToParty(GetMemberRosterReceivingLootShare(winner.Party), GetPrisonerRosterReceivingLootShare(winner.Party), GetItemRosterReceivingLootShare(winner.Party), winner.Party, 1f / Winner.Parties.Count, this);
                GiveGoldAction.ApplyBetweenCharacters(null, winner.Party.LeaderHero, winner.PlunderedGold, true);
            }
            if (PlayerMapEvent == this)
            {
                CampaignEventDispatcher.Instance.OnPlayerBattleEnd(this);
            }
            CampaignEventDispatcher.Instance.OnMapEventEnded(this);
            if (EventType == BattleTypes.Raid)
            {
                MapEventSettlement.IsUnderRaid = false;
                if (winningSide == BattleSideEnum.Attacker)
                {
                    CampaignEventDispatcher.Instance.RaidCompleted(winningSide, new RaidEventComponent(this));
                }
            }
            if (EventType == BattleTypes.Siege || EventType == BattleTypes.SallyOut)
            {
                MapEventSettlement.SiegeEvent?.FinishSiegeEvent(winningSide == (EventType == BattleTypes.Siege ? BattleSideEnum.Attacker : BattleSideEnum.Defender), EventType);
            }
            foreach (PartyBase party in InvolvedParties.ToList())
            {
                party.MapEventSide = null;
            }
        }

        // One round of the host's battle simulation: each side strikes the other as many times as the
        // combat simulation model gives it (the strikes made are printed, the same ones once, counted);
        // a side left with no healthy men has lost.
        internal void SimulateBattleRound()
        {
            (int defenderStrikes, int attackerStrikes) = Campaign.Current.Models.CombatSimulationModel.GetSimulationRoundsForBattle(this,
                DefenderSide.GetTotalHealthyTroopCountOfSide(), AttackerSide.GetTotalHealthyTroopCountOfSide());
            var strikes = new List<(string Line, int Wounded)>();
            for (int strike = 0; strike < System.Math.Max(attackerStrikes, defenderStrikes) && HasTroopsOnBothSides(); strike++)
            {
                if (strike < attackerStrikes)
                {
                    strikes.Add(AttackerSide.SimulateHitOn(DefenderSide, strike));
                }
                if (strike < defenderStrikes && HasTroopsOnBothSides())
                {
                    strikes.Add(DefenderSide.SimulateHitOn(AttackerSide, strike));
                }
            }
            foreach (IGrouping<string, (string Line, int Wounded)> same in strikes.Where(s => s.Line != null).GroupBy(s => s.Line))
            {
                int wounded = same.Sum(s => s.Wounded);
                // The game writes nothing to the console. This stub prints each distinct strike
                // line once, with its repeat count and the wounded it caused summed, so two
                // identical strikes that wound 1 and 0 end with " x2, 1 wounded".
                System.Console.WriteLine("[battle] " + same.Key + (same.Count() > 1 ? " x" + same.Count() : "") + (wounded > 0 ? ", " + wounded + " wounded" : ""));
            }
            if (!HasTroopsOnBothSides())
            {
                FinishBattle(AttackerSide.GetTotalHealthyTroopCountOfSide() > 0 ? BattleSideEnum.Attacker : BattleSideEnum.Defender);
            }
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

        // The player leads a formation when someone else leads the side and no other party leader on
        // it has a better sergeant score.
        internal bool IsPlayerSergeant()
        {
            int playerScore = Campaign.Current.Models.EncounterModel.GetCharacterSergeantScore(Hero.MainHero);
            return PlayerMapEvent == this && GetMapEventSide(PlayerSide).LeaderParty != PartyBase.MainParty
                && PartiesOnSide(PlayerSide).All(p => p.Party == PartyBase.MainParty || Campaign.Current.Models.EncounterModel.GetCharacterSergeantScore(p.Party.LeaderHero) <= playerScore);
        }

        internal TroopRoster GetMemberRosterReceivingLootShare(PartyBase party)
        {
            return _memberLootShares.TryGetValue(party, out var roster) ? roster : _memberLootShares[party] = new TroopRoster();
        }

        internal TroopRoster GetPrisonerRosterReceivingLootShare(PartyBase party)
        {
            return _prisonerLootShares.TryGetValue(party, out var roster) ? roster : _prisonerLootShares[party] = new TroopRoster();
        }

        internal ItemRoster GetItemRosterReceivingLootShare(PartyBase party)
        {
            return _itemLootShares.TryGetValue(party, out var roster) ? roster : _itemLootShares[party] = new ItemRoster();
        }

        private readonly Dictionary<PartyBase, TroopRoster> _memberLootShares = new Dictionary<PartyBase, TroopRoster>();

        private readonly Dictionary<PartyBase, TroopRoster> _prisonerLootShares = new Dictionary<PartyBase, TroopRoster>();

        private readonly Dictionary<PartyBase, ItemRoster> _itemLootShares = new Dictionary<PartyBase, ItemRoster>();
    }
}
