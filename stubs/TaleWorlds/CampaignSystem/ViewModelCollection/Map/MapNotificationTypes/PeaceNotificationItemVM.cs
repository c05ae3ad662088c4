// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes
{
    public class PeaceNotificationItemVM : MapNotificationItemBaseVM
    {
        public PeaceNotificationItemVM(InformationData data)
            : base(data)
        {
        }
    }
}
