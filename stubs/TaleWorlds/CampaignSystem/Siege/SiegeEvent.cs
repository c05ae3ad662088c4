// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Siege
{
    public class SiegeEvent
    {
        public SiegeEvent(Settlement besiegedSettlement, MobileParty besiegerParty)
        {
            BesiegedSettlement = besiegedSettlement;
            BesiegerCamp = new BesiegerCamp(this, besiegerParty);
            besiegedSettlement.SiegeEvent = this;
            besiegerParty.BesiegerCamp = BesiegerCamp;
            // This stub writes a line to the console for each new siege, which the game's
            // SiegeEvent constructor does not do.
            System.Console.WriteLine("[siege] " + besiegerParty.Name + " besieges " + besiegedSettlement.Name);
        }

        public Settlement BesiegedSettlement { get; }

        public BesiegerCamp BesiegerCamp { get; }

        // The siege ends: the settlement passes to the besiegers' leader when they won, the siege's
        // completion fires, and the besiegers and the player's siege are released.
        internal void FinishSiegeEvent(bool besiegersWon, MapEvent.BattleTypes battleType)
        {
            MobileParty leaderParty = BesiegerCamp.LeaderParty;
            if (besiegersWon)
            {
                ChangeOwnerOfSettlementAction.ApplyInternal(BesiegedSettlement, leaderParty.LeaderHero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail.BySiege);
            }
            BesiegedSettlement.SiegeEvent = null;
            foreach (MobileParty party in MobileParty.All.Where(p => p.BesiegerCamp == BesiegerCamp))
            {
                party.BesiegerCamp = null;
            }
            if (PlayerSiege.BesiegedSettlement == BesiegedSettlement)
            {
                PlayerSiege.ClosePlayerSiege();
            }
            CampaignEventDispatcher.Instance.SiegeCompleted(BesiegedSettlement, leaderParty, besiegersWon, battleType);
        }

        public bool CanPartyJoinSide(PartyBase party, BattleSideEnum side)
        {
            IFaction sideFaction = side == BattleSideEnum.Attacker ? BesiegerCamp.LeaderParty?.MapFaction : BesiegedSettlement.MapFaction;
            IFaction otherFaction = side == BattleSideEnum.Attacker ? BesiegedSettlement.MapFaction : BesiegerCamp.LeaderParty?.MapFaction;
            return party != null && (party.MapFaction == sideFaction || FactionManager.IsAtWarAgainstFaction(party.MapFaction, otherFaction));
        }

        public IEnumerable<PartyBase> GetInvolvedPartiesForEventType(MapEvent.BattleTypes battleType = MapEvent.BattleTypes.Siege)
        {
            IEnumerable<PartyBase> besiegers = BesiegerCamp.Parties.Select(p => p.Party);
            IEnumerable<PartyBase> defenders = new[] { BesiegedSettlement.Party }.Concat(BesiegedSettlement.Parties.Select(p => p.Party));
            return besiegers.Concat(defenders).ToList();
        }
    }
}
