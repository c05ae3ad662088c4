// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem;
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

        public MBBindingList<QuestMarkerVM> Quests { get; } = new MBBindingList<QuestMarkerVM>();

        // The agent of a character who gives an ongoing quest carries a quest marker.
        public void UpdateQuestStatus()
        {
            Quests.Clear();
            if (Campaign.Current.QuestManager.Quests.Any(q => q.IsOngoing && q.QuestGiver?.CharacterObject == TargetAgent.Character))
            {
                Quests.Add(new QuestMarkerVM(1));
            }
        }
    }
}
