// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Overlay.GameOverlays;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// Collects models, behaviors, menus and dialog lines for a session. An option aimed at a menu
    /// that is not yet registered waits in a pending list and is attached, with its index, when
    /// that menu is added, so menus and their options may be added in either order. A repeatable
    /// player line also adds a second line with the id plus "_continue", one step lower in
    /// priority. Null behaviors are ignored, and RemoveBehaviors drops every behavior of the given
    /// type.
    /// </summary>
    public class CampaignGameStarter : IGameStarter
    {
        private readonly List<GameModel> _models = new List<GameModel>();
        private readonly List<CampaignBehaviorBase> _campaignBehaviors = new List<CampaignBehaviorBase>();
        private readonly Dictionary<string, List<(GameMenuOption, int)>> _pendingOptions = new Dictionary<string, List<(GameMenuOption, int)>>();

        public CampaignGameStarter(GameMenuManager gameMenuManager, ConversationManager conversationManager)
        {
            GameMenuManager = gameMenuManager;
            ConversationManager = conversationManager;
        }

        public GameMenuManager GameMenuManager { get; }

        public ConversationManager ConversationManager { get; }

        public IEnumerable<GameModel> Models => _models;

        public IEnumerable<CampaignBehaviorBase> CampaignBehaviors => _campaignBehaviors;

        public void AddModel(GameModel gameModel)
        {
            _models.Add(gameModel);
        }

        public void AddBehavior(CampaignBehaviorBase campaignBehavior)
        {
            if (campaignBehavior != null)
            {
                _campaignBehaviors.Add(campaignBehavior);
            }
        }

        public void RemoveBehaviors<T>() where T : CampaignBehaviorBase
        {
            _campaignBehaviors.RemoveAll(b => b is T);
        }

        public void AddGameMenu(string menuId, string menuText, GameMenu.OnInitDelegate initDelegate, GameOverlays.MenuOverlayType overlay = GameOverlays.MenuOverlayType.None, GameMenu.MenuFlags menuFlags = GameMenu.MenuFlags.None, object relatedObject = null)
        {
            AddMenu(new GameMenu(menuId, new TextObject(menuText), initDelegate, overlay, menuFlags, relatedObject));
        }

        public void AddWaitGameMenu(string idString, string text, GameMenu.OnInitDelegate initDelegate, GameMenuOption.OnConditionDelegate condition, GameMenuOption.OnConsequenceDelegate consequence, GameMenu.OnTickDelegate tick, GameMenu.MenuAndOptionType type, GameOverlays.MenuOverlayType overlay = GameOverlays.MenuOverlayType.None, float targetWaitHours = 0f, GameMenu.MenuFlags flags = GameMenu.MenuFlags.None, object relatedObject = null)
        {
            var menu = new GameMenu(idString, new TextObject(text), initDelegate, overlay, flags, relatedObject);
            menu.SetWaitMenu(condition, consequence, tick, type, targetWaitHours);
            AddMenu(menu);
        }

        public void AddGameMenuOption(string menuId, string optionId, string optionText, GameMenuOption.OnConditionDelegate condition, GameMenuOption.OnConsequenceDelegate consequence, bool isLeave = false, int index = -1, bool isRepeatable = false, object relatedObject = null)
        {
            var option = new GameMenuOption(optionId, new TextObject(optionText), condition, consequence, isLeave, index, isRepeatable, relatedObject);
            GameMenu menu = GameMenuManager.GetGameMenu(menuId);
            if (menu != null)
            {
                menu.AddOption(option, index);
                return;
            }
            if (!_pendingOptions.TryGetValue(menuId, out List<(GameMenuOption, int)> pending))
            {
                pending = new List<(GameMenuOption, int)>();
                _pendingOptions[menuId] = pending;
            }
            pending.Add((option, index));
        }

        public ConversationSentence AddDialogLine(string id, string inputToken, string outputToken, string text, ConversationSentence.OnConditionDelegate conditionDelegate = null, ConversationSentence.OnConsequenceDelegate consequenceDelegate = null, int priority = 100, ConversationSentence.OnClickableConditionDelegate clickableConditionDelegate = null)
        {
            return AddLine(new ConversationSentence(id, new TextObject(text), inputToken, outputToken, conditionDelegate, consequenceDelegate, false, priority, clickableConditionDelegate));
        }

        public ConversationSentence AddPlayerLine(string id, string inputToken, string outputToken, string text, ConversationSentence.OnConditionDelegate conditionDelegate = null, ConversationSentence.OnConsequenceDelegate consequenceDelegate = null, int priority = 100, ConversationSentence.OnClickableConditionDelegate clickableCondition = null)
        {
            return AddLine(new ConversationSentence(id, new TextObject(text), inputToken, outputToken, conditionDelegate, consequenceDelegate, true, priority, clickableCondition));
        }

        public ConversationSentence AddRepeatablePlayerLine(string id, string inputToken, string outputToken, string text, string continueListingRepeatedObjectsText, string continueListingOptionOutputToken, ConversationSentence.OnConditionDelegate conditionDelegate, ConversationSentence.OnConsequenceDelegate consequenceDelegate, ConversationSentence.OnClickableConditionDelegate clickableConditionDelegate = null, int priority = 100)
        {
            ConversationSentence sentence = AddLine(new ConversationSentence(id, new TextObject(text), inputToken, outputToken, conditionDelegate, consequenceDelegate, true, priority, clickableConditionDelegate, true));
            AddLine(new ConversationSentence(id + "_continue", new TextObject(continueListingRepeatedObjectsText), inputToken, continueListingOptionOutputToken, null, null, true, priority - 1));
            return sentence;
        }

        private void AddMenu(GameMenu menu)
        {
            GameMenuManager.AddGameMenu(menu);
            if (_pendingOptions.TryGetValue(menu.StringId, out List<(GameMenuOption, int)> pending))
            {
                foreach ((GameMenuOption option, int index) in pending)
                {
                    menu.AddOption(option, index);
                }
                _pendingOptions.Remove(menu.StringId);
            }
        }

        private ConversationSentence AddLine(ConversationSentence sentence)
        {
            ConversationManager.AddDialogLine(sentence);
            return sentence;
        }
    }
}
