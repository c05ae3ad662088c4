// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;

namespace TaleWorlds.CampaignSystem.Election
{
    public class KingSelectionKingdomDecision : KingdomDecision
    {
        public class KingSelectionDecisionOutcome : DecisionOutcome
        {
            public KingSelectionDecisionOutcome(Clan clan)
            {
                Clan = clan;
            }

            public Clan Clan { get; }
        }

        public KingSelectionKingdomDecision(Kingdom kingdom)
            : base(kingdom)
        {
        }

        // Each clan gives its merit to its own clan.
        public float CalculateMeritOfOutcomeForClan(Clan clan, DecisionOutcome candidateOutcome)
        {
            return ((KingSelectionDecisionOutcome)candidateOutcome).Clan == clan ? 1f : 0f;
        }

        // Every clan with a living leader that may rule is a candidate; every such clan votes.
        internal override void Resolve()
        {
            var clans = Kingdom.Clans.Where(c => c.Leader != null && c.Leader.IsAlive).ToList();
            var candidates = clans.Where(c => Campaign.Current.Models.DiplomacyModel.IsClanEligibleToBecomeRuler(c)).Select(c => new KingSelectionDecisionOutcome(c)).ToList();
            foreach (KingSelectionDecisionOutcome candidate in candidates)
            {
                candidate.Merit = clans.Sum(c => CalculateMeritOfOutcomeForClan(c, candidate));
            }
            Clan chosen = candidates.OrderByDescending(c => c.Merit).FirstOrDefault()?.Clan;
            if (chosen != null)
            {
                ChangeRulingClanAction.Apply(Kingdom, chosen);
                Console.WriteLine("[kingdom] " + Kingdom.Name + " chooses " + chosen.Leader.Name + " of " + chosen.Name + " to rule");
            }
        }
    }
}
