// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPrisonerRecruitmentCalculationModel : PrisonerRecruitmentCalculationModel
    {
        public override int CalculateRecruitableNumber(PartyBase party, CharacterObject character)
        {
            // Every non-hero prisoner of this type counts as recruitable at once, because the
            // conformity needed is always 0.
            return character.IsHero ? 0 : party.PrisonRoster.GetTroopCount(character);
        }

        public override int GetConformityChangePerHour(PartyBase party, CharacterObject character)
        {
            return 0;
        }

        public override int GetConformityNeededToRecruitPrisoner(CharacterObject character)
        {
            return 0;
        }

        public override int GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num)
        {
            return 0;
        }

        public override bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            conformityNeeded = GetConformityNeededToRecruitPrisoner(character);
            return !character.IsHero;
        }

        public override bool ShouldPartyRecruitPrisoners(PartyBase party)
        {
            // Parties never recruit prisoners on their own in this stub, unlike in the game, where
            // AI parties do.
            return false;
        }
    }
}
