/*
 * Wraps the party impairment model and forwards every call, except that caravans are never allowed
 * to become disorganized.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;

namespace ROT.Models
{
    internal class ROTPartyImpairmentModel : PartyImpairmentModel
    {
        private readonly PartyImpairmentModel _previousModel;

        public ROTPartyImpairmentModel(PartyImpairmentModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override bool CanGetDisorganized(PartyBase partyBase)
        {
            // Null parties and parties with no mobile party fall through to the previous model;
            // only a mobile caravan is stopped here.
            if (partyBase?.MobileParty != null && partyBase.MobileParty.IsCaravan) return false;
            return _previousModel.CanGetDisorganized(partyBase);
        }

        public override float GetDisorganizedStateDuration(MobileParty party)
        {
            return _previousModel.GetDisorganizedStateDuration(party);
        }

        public override float GetSiegeExpectedVulnerabilityTime()
        {
            return _previousModel.GetSiegeExpectedVulnerabilityTime();
        }

        public override float GetVulnerabilityStateDuration(PartyBase party)
        {
            return _previousModel.GetVulnerabilityStateDuration(party);
        }
    }
}
