// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Conversation
{
    public class ConversationSentence
    {
        public delegate bool OnConditionDelegate();

        public delegate void OnConsequenceDelegate();

        public delegate bool OnClickableConditionDelegate(out TextObject explanation);

        private readonly TextObject _text;

        public ConversationSentence(string idString, TextObject text, string inputToken, string outputToken, OnConditionDelegate conditionDelegate, OnConsequenceDelegate consequenceDelegate, bool isPlayer = false, int priority = 100, OnClickableConditionDelegate clickableConditionDelegate = null, bool isRepeatable = false)
        {
            Id = idString;
            _text = text;
            InputToken = inputToken;
            OutputToken = outputToken;
            OnCondition = conditionDelegate;
            OnConsequence = consequenceDelegate;
            IsPlayer = isPlayer;
            Priority = priority;
            OnClickableCondition = clickableConditionDelegate;
            IsRepeatable = isRepeatable;
        }

        public static object CurrentProcessedRepeatObject { get; set; }

        public static object SelectedRepeatObject { get; set; }

        public static TextObject SelectedRepeatLine { get; set; }

        public static IReadOnlyList<object> ObjectsToRepeatOver { get; private set; } = new List<object>();

        public static int MaxRepeatedDialogsInConversation { get; private set; } = 5;

        public string Id { get; }

        public TextObject Text
        {
            get { return _text; }
        }

        public string InputToken { get; }

        public string OutputToken { get; }

        public OnConditionDelegate OnCondition { get; }

        public OnConsequenceDelegate OnConsequence { get; }

        public OnClickableConditionDelegate OnClickableCondition { get; }

        public bool IsPlayer { get; }

        public bool IsRepeatable { get; }

        public int Priority { get; }

        public static void SetObjectsToRepeatOver(IReadOnlyList<object> objectsToRepeatOver, int maxRepeatedDialogsInConversation = 5)
        {
            ObjectsToRepeatOver = objectsToRepeatOver ?? new List<object>();
            MaxRepeatedDialogsInConversation = maxRepeatedDialogsInConversation;
        }

        public bool RunCondition()
        {
            return OnCondition == null || OnCondition();
        }

        public bool RunClickableCondition(out TextObject explanation)
        {
            explanation = null;
            return OnClickableCondition == null || OnClickableCondition(out explanation);
        }

        public void RunConsequence()
        {
            OnConsequence?.Invoke();
        }
    }
}
