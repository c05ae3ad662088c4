// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartyImpairmentModel : PartyImpairmentModel
    {
        public override bool CanGetDisorganized(PartyBase partyBase)
        {
            return partyBase.IsMobile;
        }

        public override float GetDisorganizedStateDuration(MobileParty party)
        {
            return 24f;
        }

        public override float GetSiegeExpectedVulnerabilityTime()
        {
            return 0;
        }

        public override float GetVulnerabilityStateDuration(PartyBase party)
        {
            return 0;
        }
    }
}
