// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics.Towns
{
    public class PrisonBreakMissionController : MissionLogic
    {
        private readonly CharacterObject _prisonerCharacter;
        private readonly CharacterObject _companionCharacter;

        public PrisonBreakMissionController(CharacterObject prisonerCharacter, CharacterObject companionCharacter)
        {
            _prisonerCharacter = prisonerCharacter;
            _companionCharacter = companionCharacter;
        }

        public CharacterObject PrisonerCharacter => _prisonerCharacter;

        public CharacterObject CompanionCharacter => _companionCharacter;
    }
}
