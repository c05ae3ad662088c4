// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class TakePrisonerAction
    {
        public static void Apply(PartyBase capturerParty, Hero prisonerCharacter)
        {
            ApplyInternal(capturerParty, prisonerCharacter);
        }

        /// <summary>
        /// The isEventCalled flag is ignored, and no prisoner-taken campaign event is raised here
        /// as it is in the game.
        /// </summary>
        private static void ApplyInternal(PartyBase capturerParty, Hero prisonerCharacter, bool isEventCalled = true)
        {
            if (prisonerCharacter == null || !prisonerCharacter.IsAlive)
            {
                return;
            }
            prisonerCharacter.PartyBelongedTo?.MemberRoster.RemoveTroop(prisonerCharacter.CharacterObject);
            prisonerCharacter.PartyBelongedTo = null;
            prisonerCharacter.CurrentSettlement = null;
            prisonerCharacter.PartyBelongedToAsPrisoner = capturerParty;
            capturerParty?.PrisonRoster.AddToCounts(prisonerCharacter.CharacterObject, 1);
            prisonerCharacter.ChangeState(Hero.CharacterStates.Prisoner);
        }
    }
}
