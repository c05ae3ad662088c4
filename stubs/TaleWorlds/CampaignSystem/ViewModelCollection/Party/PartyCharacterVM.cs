// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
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
            foreach (CharacterObject target in character?.UpgradeTargets ?? new CharacterObject[0])
            {
                var upgrade = new UpgradeTargetVM { Target = target, Requirements = { ItemRequirement = target.UpgradeRequiresItemFromCategory?.StringId } };
                upgrade.Refresh(Campaign.Current.Models.PartyTroopUpgradeModel.CanPartyUpgradeTroopToTarget(PartyBase.MainParty, character, target));
                Upgrades.Add(upgrade);
            }
        }

        public CharacterObject Character { get; }

        public MBBindingList<UpgradeTargetVM> Upgrades { get; } = new MBBindingList<UpgradeTargetVM>();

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
