// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace SandBox.ViewModelCollection.Missions.NameMarker
{
    public class MissionNameMarkerTargetVM : ViewModel
    {
        public MissionNameMarkerTargetVM(Agent agent)
        {
            TargetAgent = agent;
            UpdateQuestStatus();
        }

        public Agent TargetAgent { get; }

        public bool IsQuestTarget { get; set; }

        public MBBindingList<QuestMarkerVM> Quests { get; } = new MBBindingList<QuestMarkerVM>();

        public void UpdateQuestStatus()
        {
            Quests.Clear();
            if (IsQuestTarget)
            {
                Quests.Add(new QuestMarkerVM(1));
            }
        }
    }
}
