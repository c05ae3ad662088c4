// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public abstract class QuestBase
    {
        public enum QuestCompleteDetails
        {
            Invalid,
            Success,
            Cancel,
            Fail,
            Timeout
        }

        private readonly List<JournalLog> _journalEntries = new List<JournalLog>();
        private readonly List<object> _trackedObjects = new List<object>();

        protected QuestBase(string questId, Hero questGiver, CampaignTime duration, int rewardGold)
        {
            StringId = questId;
            QuestGiver = questGiver;
            QuestDueTime = duration;
            RewardGold = rewardGold;
        }

        public string StringId { get; }

        public Hero QuestGiver { get; }

        public CampaignTime QuestDueTime { get; }

        public int RewardGold { get; }

        public bool IsOngoing { get; private set; }

        public bool IsFinalized { get; private set; }

        public QuestCompleteDetails CompleteDetails { get; private set; }

        public IReadOnlyList<JournalLog> JournalEntries => _journalEntries;

        public abstract TextObject Title { get; }

        public abstract bool IsRemainingTimeHidden { get; }

        public virtual bool IsSpecialQuest => false;

        public void StartQuest()
        {
            IsOngoing = true;
            Campaign.Current?.QuestManager.OnQuestStarted(this);
            SetDialogs();
            OnStartQuest();
        }

        public void CompleteQuestWithSuccess()
        {
            Finish(QuestCompleteDetails.Success, null);
            OnCompleteWithSuccess();
        }

        public void CompleteQuestWithCancel(TextObject cancelLog = null)
        {
            Finish(QuestCompleteDetails.Cancel, cancelLog);
        }

        public void CompleteQuestWithFail(TextObject failLog = null)
        {
            Finish(QuestCompleteDetails.Fail, failLog);
            OnFailed();
        }

        public void CompleteQuestWithTimeOut()
        {
            Finish(QuestCompleteDetails.Timeout, null);
            OnTimedOut();
        }

        public virtual void OnFailed()
        {
        }

        internal void HourlyTickInternal()
        {
            if (!IsOngoing)
            {
                return;
            }
            if (QuestDueTime < CampaignTime.Now)
            {
                CompleteQuestWithTimeOut();
                return;
            }
            HourlyTick();
        }

        protected abstract void SetDialogs();

        protected abstract void InitializeQuestOnGameLoad();

        protected abstract void HourlyTick();

        protected virtual void OnStartQuest()
        {
        }

        protected virtual void OnCompleteWithSuccess()
        {
        }

        protected virtual void OnTimedOut()
        {
        }

        protected JournalLog AddLog(TextObject text, bool hideInformation = false)
        {
            var log = new JournalLog(CampaignTime.Now, text);
            _journalEntries.Add(log);
            if (!hideInformation)
            {
                Console.WriteLine("[quest] " + text);
            }
            return log;
        }

        protected JournalLog AddDiscreteLog(TextObject text, TextObject taskName, int currentProgress, int targetProgress, TextObject shortLogText = null, bool hideInformation = false)
        {
            var log = new JournalLog(CampaignTime.Now, text, taskName, currentProgress, targetProgress);
            _journalEntries.Add(log);
            return log;
        }

        protected void RemoveLog(JournalLog log)
        {
            _journalEntries.Remove(log);
        }

        protected void AddTrackedObject(object trackedObject)
        {
            _trackedObjects.Add(trackedObject);
        }

        private void Finish(QuestCompleteDetails details, TextObject log)
        {
            if (log != null)
            {
                AddLog(log);
            }
            CompleteDetails = details;
            IsOngoing = false;
            IsFinalized = true;
        }
    }
}
