// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Map
{
    public class MapNotificationVM : ViewModel
    {
        public MapNotificationVM()
        {
            MBInformationManager.OnAddMapNotice += AddMapNotification;
        }

        public MBBindingList<MapNotificationItemBaseVM> NotificationItems { get; } = new MBBindingList<MapNotificationItemBaseVM>();

        public override void OnFinalize()
        {
            base.OnFinalize();
            MBInformationManager.OnAddMapNotice -= AddMapNotification;
        }

        private void AddMapNotification(InformationData data)
        {
            NotificationItems.Add(CreateItem(data));
        }

        private void RemoveNotificationItem(MapNotificationItemBaseVM item)
        {
            NotificationItems.Remove(item);
        }

        // Host notices are matched to their item view model by the notice type's name.
        private static MapNotificationItemBaseVM CreateItem(InformationData data)
        {
            // Picks the item by the notice's class name from a fixed list, unlike the game, which
            // looks up item types registered for each notice type.
            switch (data.GetType().Name)
            {
                case "WarMapNotification":
                    return new WarNotificationItemVM(data);
                case "PeaceMapNotification":
                    return new PeaceNotificationItemVM(data);
                case "PeaceOfferMapNotification":
                    return new PeaceOfferNotificationItemVM(data);
                case "VassalOfferMapNotification":
                    return new VassalOfferMapNotificationItemVM(data);
                case "MercenaryOfferMapNotification":
                    return new MercenaryOfferMapNotificationItemVM(data);
                default:
                    return new MapNotificationItemBaseVM(data);
            }
        }
    }
}
