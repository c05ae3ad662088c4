/*
 * Blocks recruitment of prisoners whose culture is the White Walker clan's culture, and forwards
 * every other character to the previous model. Each query returns a blocking value for that
 * culture: zero recruitable, zero hourly conformity gain, and a threshold of 999. Culture is
 * compared by reference on each call against ROTClans.WhiteWalkers.Culture.
 */
using ROT;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;

namespace ROT.Models
{
    internal class ROTPrisonerRecruitmentCalculationModel : PrisonerRecruitmentCalculationModel
    {
        private readonly PrisonerRecruitmentCalculationModel _previousModel;

        public ROTPrisonerRecruitmentCalculationModel(PrisonerRecruitmentCalculationModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int CalculateRecruitableNumber(PartyBase party, CharacterObject character)
        {
            if (character.Culture == ROTClans.WhiteWalkers.Culture) // Hide wights in prisoners, can't press into the Night's Watch
            {
                return 0;
            }
            return _previousModel.CalculateRecruitableNumber(party, character);
        }

        public override int GetConformityChangePerHour(PartyBase party, CharacterObject character)
        {
            // With no hourly conformity gain, these prisoners never move toward the recruitment
            // threshold.
            if (character.Culture == ROTClans.WhiteWalkers.Culture)
            {
                return 0;
            }
            return _previousModel.GetConformityChangePerHour(party, character);
        }

        public override int GetConformityNeededToRecruitPrisoner(CharacterObject character)
        {
            if (character.Culture == ROTClans.WhiteWalkers.Culture)
            {
                // This 999 threshold matches the value reported by IsPrisonerRecruitable below, so
                // both queries agree for this culture.
                return 999;
            }
            return _previousModel.GetConformityNeededToRecruitPrisoner(character);
        }

        public override int GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num)
        {
            return _previousModel.GetPrisonerRecruitmentMoraleEffect(party, character, num);
        }

        public override bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            if (character.Culture == ROTClans.WhiteWalkers.Culture)
            {
                // The out value mirrors GetConformityNeededToRecruitPrisoner, so callers that
                // display the threshold get the same number from either path.
                conformityNeeded = 999;
                return false;
            }
            return _previousModel.IsPrisonerRecruitable(party, character, out conformityNeeded);
        }

        public override bool ShouldPartyRecruitPrisoners(PartyBase party)
        {
            return _previousModel.ShouldPartyRecruitPrisoners(party);
        }
    }
}
