// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public class JournalLog
    {
        public JournalLog(CampaignTime logTime, TextObject logText, TextObject taskName = null, int currentProgress = 0, int range = 0)
        {
            LogTime = logTime;
            LogText = logText;
            TaskName = taskName;
            CurrentProgress = currentProgress;
            Range = range;
        }

        public CampaignTime LogTime { get; }

        public TextObject LogText { get; }

        public TextObject TaskName { get; }

        public int CurrentProgress { get; private set; }

        public int Range { get; }

        public bool HasBeenCompleted() => Range > 0 && CurrentProgress >= Range;

        public void UpdateCurrentProgress(int progress)
        {
            CurrentProgress = progress;
        }
    }
}
