// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class MenuCallbackArgs
    {
        public MenuCallbackArgs(MenuContext menuContext, TextObject text)
        {
            MenuContext = menuContext;
            Text = text;
        }

        public MenuContext MenuContext { get; }

        public TextObject Text { get; }

        public GameMenuOption.LeaveType optionLeaveType;

        public GameMenuOption.IssueQuestFlags OptionQuestData { get; set; }

        public bool IsEnabled { get; set; } = true;

        public TextObject Tooltip { get; set; }
    }
}
