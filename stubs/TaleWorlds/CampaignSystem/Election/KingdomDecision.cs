// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Election
{
    public abstract class KingdomDecision
    {
        protected KingdomDecision(Kingdom kingdom)
        {
            Kingdom = kingdom;
        }

        public Kingdom Kingdom { get; }

        // The kingdom's clans vote and the outcome with the most merit is carried out.
        internal abstract void Resolve();
    }
}
