// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Party
{
    public class PartyCharacterVM : ViewModel
    {
        private readonly PartyVM _partyVm;

        public PartyCharacterVM(PartyVM partyVm, CharacterObject character)
        {
            _partyVm = partyVm;
            Character = character;
            IsExecutable = character?.HeroObject != null;
        }

        public CharacterObject Character { get; }

        public bool IsExecutable { get; set; }

        public void ExecuteExecuteTroop()
        {
            if (IsExecutable)
            {
                _partyVm.CurrentCharacter = this;
                _partyVm.ExecuteExecution();
            }
        }
    }
}
