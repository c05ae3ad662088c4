// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace SandBox.ViewModelCollection.Missions.NameMarker
{
    public class QuestMarkerVM : ViewModel
    {
        public QuestMarkerVM(int questMarkerType)
        {
            QuestMarkerType = questMarkerType;
        }

        public int QuestMarkerType { get; }
    }
}
