// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes
{
    public class MapNotificationItemBaseVM : ViewModel
    {
        public MapNotificationItemBaseVM(InformationData data)
        {
            Data = data;
            DescriptionText = data.DescriptionText?.ToString() ?? string.Empty;
        }

        public InformationData Data { get; }

        public string DescriptionText { get; set; }
    }
}
