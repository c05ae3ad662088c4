// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Election
{
    public abstract class DecisionOutcome
    {
        public float Merit { get; set; }
    }
}
