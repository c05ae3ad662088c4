/*
 * Wraps the previous party speed model and forwards every member unchanged, except base speed.
 * Base speed gets a 20% factor for the one party that the enlistment behavior reports as enlisted.
 */
using ROT;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace ROT.Models
{
    internal class ROTPartySpeedModel : PartySpeedModel
    {
        private readonly PartySpeedModel _previousModel;

        public ROTPartySpeedModel(PartySpeedModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override float BaseSpeed => _previousModel.BaseSpeed;

        public override float MinimumSpeed => _previousModel.MinimumSpeed;

        public override ExplainedNumber CalculateBaseSpeed(MobileParty party,
            bool includeDescriptions = false, int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
        {
            ExplainedNumber result = _previousModel.CalculateBaseSpeed(party, includeDescriptions,
                additionalTroopOnFootCount, additionalTroopOnHorseCount);

            // Speed up when enlisted.
            if (SubModule.EnlistmentBehavior.EnlistedParty == party) 
            {
                // ExplainedNumber factors are summed before they are applied to the base. With no
                // other factors, a base of 5 becomes 6. An existing -0.1 factor gives a net +0.1
                // instead of two factors compounding.
                result.AddFactor(0.2f);
            }

            return result;
        }

        public override ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty, ExplainedNumber finalSpeed)
        {
            return _previousModel.CalculateFinalSpeed(mobileParty, finalSpeed);
        }
    }
}
