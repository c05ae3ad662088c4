// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Election
{
    public class KingSelectionKingdomDecision : KingdomDecision
    {
        public KingSelectionKingdomDecision(Kingdom kingdom)
            : base(kingdom)
        {
        }

        public float CalculateMeritOfOutcomeForClan(Clan clan, DecisionOutcome candidateOutcome)
        {
            return candidateOutcome?.Merit ?? 0f;
        }
    }
}
