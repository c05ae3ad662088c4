// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes
{
    public class VassalOfferMapNotificationItemVM : MapNotificationItemBaseVM
    {
        public VassalOfferMapNotificationItemVM(InformationData data)
            : base(data)
        {
        }
    }
}
