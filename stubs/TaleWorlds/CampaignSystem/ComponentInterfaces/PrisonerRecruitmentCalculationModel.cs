// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class PrisonerRecruitmentCalculationModel : GameModel
    {
        public abstract int CalculateRecruitableNumber(PartyBase party, CharacterObject character);
        public abstract int GetConformityChangePerHour(PartyBase party, CharacterObject character);
        public abstract int GetConformityNeededToRecruitPrisoner(CharacterObject character);
        public abstract int GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num);
        public abstract bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded);
        public abstract bool ShouldPartyRecruitPrisoners(PartyBase party);
    }
}
