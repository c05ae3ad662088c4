// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class PartyImpairmentModel : GameModel
    {
        public abstract bool CanGetDisorganized(PartyBase partyBase);
        public abstract float GetDisorganizedStateDuration(MobileParty party);
        public abstract float GetSiegeExpectedVulnerabilityTime();
        public abstract float GetVulnerabilityStateDuration(PartyBase party);
    }
}
