// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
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
        }

        public Settlement BesiegedSettlement { get; }

        public BesiegerCamp BesiegerCamp { get; }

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
