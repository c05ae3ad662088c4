// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class GameMenuOption
    {
        public enum LeaveType
        {
            Default,
            Mission,
            Submenu,
            Craft,
            ForceToGiveTroops,
            Wait,
            Leave,
            Continue,
            ManageHideoutTroops,
            Conversation,
            DefendAction,
            Devastate,
            ShowMercy,
            Leaderboard,
            StagePrisonBreak,
            SneakIn,
            LeadAssault,
            Warehouse
        }

        /// <summary>
        /// Only None and ActiveStoryQuest are declared in this stub, while the game's flag set has
        /// further issue and quest states besides the value 4.
        /// </summary>
        [Flags]
        public enum IssueQuestFlags
        {
            None = 0,
            ActiveStoryQuest = 4
        }

        public delegate bool OnConditionDelegate(MenuCallbackArgs args);

        public delegate void OnConsequenceDelegate(MenuCallbackArgs args);

        public GameMenuOption(string idString, TextObject text, OnConditionDelegate condition, OnConsequenceDelegate consequence, bool isLeave = false, int priority = -1, bool isRepeatable = false, object relatedObject = null)
        {
            IdString = idString;
            Text = text;
            OnCondition = condition;
            OnConsequence = consequence;
            IsLeave = isLeave;
            Priority = priority;
            IsRepeatable = isRepeatable;
            RelatedObject = relatedObject;
        }

        public string IdString { get; }

        public TextObject Text { get; }

        public OnConditionDelegate OnCondition { get; }

        public OnConsequenceDelegate OnConsequence { get; }

        public bool IsLeave { get; }

        public int Priority { get; }

        public bool IsRepeatable { get; }

        public object RelatedObject { get; }

        public bool GetConditionsHold(MenuCallbackArgs args)
        {
            return OnCondition == null || OnCondition(args);
        }

        public void RunConsequence(MenuCallbackArgs args)
        {
            OnConsequence?.Invoke(args);
        }
    }
}
