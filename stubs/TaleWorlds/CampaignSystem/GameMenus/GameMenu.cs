// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class GameMenu
    {
        public enum MenuAndOptionType
        {
            RegularMenuOption,
            WaitMenuShowProgressAndHoursOption,
            WaitMenuShowOnlyProgressOption,
            WaitMenuHideProgressAndHoursOption
        }

        [Flags]
        public enum MenuFlags
        {
            None = 0,
            AutoSelectFirst = 1
        }

        public delegate void OnInitDelegate(MenuCallbackArgs args);

        public delegate void OnTickDelegate(MenuCallbackArgs args, CampaignTime dt);

        public GameMenu(string stringId, TextObject text, OnInitDelegate onInit, GameOverlays.MenuOverlayType overlay = GameOverlays.MenuOverlayType.None, MenuFlags menuFlags = MenuFlags.None, object relatedObject = null)
        {
            StringId = stringId;
            MenuTitle = text;
            OnInit = onInit;
            Overlay = overlay;
            Flags = menuFlags;
            RelatedObject = relatedObject;
            Type = MenuAndOptionType.RegularMenuOption;
        }

        public string StringId { get; }

        public TextObject MenuTitle { get; }

        public OnInitDelegate OnInit { get; }

        public OnTickDelegate OnTick { get; private set; }

        public GameMenuOption.OnConditionDelegate OnWaitCondition { get; private set; }

        public GameMenuOption.OnConsequenceDelegate OnWaitConsequence { get; private set; }

        public GameOverlays.MenuOverlayType Overlay { get; }

        public MenuFlags Flags { get; }

        public MenuAndOptionType Type { get; private set; }

        public float TargetWaitHours { get; private set; }

        public float Progress { get; private set; }

        public object RelatedObject { get; }

        public List<GameMenuOption> MenuOptions { get; } = new List<GameMenuOption>();

        public bool IsWaitMenu => Type != MenuAndOptionType.RegularMenuOption;

        public void SetWaitMenu(GameMenuOption.OnConditionDelegate condition, GameMenuOption.OnConsequenceDelegate consequence, OnTickDelegate tick, MenuAndOptionType type, float targetWaitHours)
        {
            OnWaitCondition = condition;
            OnWaitConsequence = consequence;
            OnTick = tick;
            Type = type;
            TargetWaitHours = targetWaitHours;
        }

        public void AddOption(GameMenuOption option, int index = -1)
        {
            if (index >= 0 && index <= MenuOptions.Count)
            {
                MenuOptions.Insert(index, option);
            }
            else
            {
                MenuOptions.Add(option);
            }
        }

        public void SetProgressOfWaitingInMenu(float progress)
        {
            Progress = progress;
        }

        public static void ActivateGameMenu(string menuId)
        {
            // When no manager is active, the call is dropped; the game's menus are reached through
            // the running campaign.
            GameMenuManager.Active?.ActivateMenu(menuId);
        }

        public static void SwitchToMenu(string menuId)
        {
            GameMenuManager.Active?.SwitchToMenu(menuId);
        }

        public static void ExitToLast()
        {
            GameMenuManager.Active?.ExitToLast();
        }
    }
}
