// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public class QuestManager
    {
        private readonly List<QuestBase> _quests = new List<QuestBase>();

        public IReadOnlyList<QuestBase> Quests => _quests;

        public void OnQuestStarted(QuestBase quest)
        {
            if (!_quests.Contains(quest))
            {
                _quests.Add(quest);
            }
        }

        public void HourlyTick()
        {
            foreach (QuestBase quest in _quests.ToArray())
            {
                quest.HourlyTickInternal();
            }
        }
    }
}
