// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Election
{
    public class SettlementClaimantDecision : KingdomDecision
    {
        public class ClanAsDecisionOutcome : DecisionOutcome
        {
            public ClanAsDecisionOutcome(Clan clan)
            {
                Clan = clan;
            }

            public Clan Clan { get; }
        }

        public SettlementClaimantDecision(Kingdom kingdom, Settlement settlement)
            : base(kingdom)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        // The clan that took the settlement has twice the merit of the others.
        public float CalculateMeritOfOutcome(DecisionOutcome candidateOutcome)
        {
            return ((ClanAsDecisionOutcome)candidateOutcome).Clan == Settlement.OwnerClan ? 2f : 1f;
        }

        // The settlement goes to the kingdom's clan with the most merit.
        internal override void Resolve()
        {
            var candidates = Kingdom.Clans.Where(c => c.Leader != null && c.Leader.IsAlive).Select(c => new ClanAsDecisionOutcome(c)).ToList();
            foreach (ClanAsDecisionOutcome candidate in candidates)
            {
                candidate.Merit = CalculateMeritOfOutcome(candidate);
            }
            Clan chosen = candidates.OrderByDescending(c => c.Merit).FirstOrDefault()?.Clan;
            if (chosen != null)
            {
                ChangeOwnerOfSettlementAction.ApplyByKingDecision(chosen.Leader, Settlement);
                Console.WriteLine("[kingdom] " + Kingdom.Name + " grants " + Settlement.Name + " to " + chosen.Name);
            }
        }
    }
}
