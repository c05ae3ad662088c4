// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes
{
    public class WarNotificationItemVM : MapNotificationItemBaseVM
    {
        public WarNotificationItemVM(InformationData data)
            : base(data)
        {
        }
    }
}
