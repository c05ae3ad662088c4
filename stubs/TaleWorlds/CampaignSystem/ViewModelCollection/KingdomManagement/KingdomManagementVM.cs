// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.KingdomManagement
{
    public class KingdomManagementVM : ViewModel
    {
        private readonly Action _onClose;

        public KingdomManagementVM(Action onClose)
        {
            _onClose = onClose;
        }

        public void ExecuteClose()
        {
            _onClose?.Invoke();
        }
    }
}
