// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Party
{
    public class UpgradeTargetVM : ViewModel
    {
        public CharacterObject Target { get; set; }

        public UpgradeRequirementsVM Requirements { get; set; } = new UpgradeRequirementsVM();

        public bool IsAvailable { get; set; }

        public void Refresh(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }
    }
}
