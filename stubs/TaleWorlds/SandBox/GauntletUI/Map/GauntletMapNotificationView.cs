// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using SandBox.View.Map;
using TaleWorlds.CampaignSystem.ViewModelCollection.Map;

namespace SandBox.GauntletUI.Map
{
    public class GauntletMapNotificationView : MapNotificationView
    {
        private readonly MapNotificationVM _dataSource = new MapNotificationVM();
    }
}
