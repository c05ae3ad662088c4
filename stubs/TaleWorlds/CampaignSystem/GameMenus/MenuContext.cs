// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Roster;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class MenuContext
    {
        private List<object> _repeatObjects = new List<object>();

        public MenuContext(GameMenu gameMenu)
        {
            GameMenu = gameMenu;
        }

        public GameMenu GameMenu { get; internal set; }

        public string BackgroundMeshName { get; private set; }

        public int CurrentRepeatableIndex { get; set; }

        public int SelectedRepeatableIndex { get; set; }

        // The host's troop selection screen; the stand-in takes the initial selection as chosen.
        public void OpenTroopSelection(TroopRoster fullRoster, TroopRoster initialSelections, Func<CharacterObject, bool> canChangeStatusOfTroop, Action<TroopRoster> onDone, int maxSelectableTroopCount, int minSelectableTroopCount = 1)
        {
            Console.WriteLine("[troop selection] " + initialSelections.TotalManCount + " of " + fullRoster.TotalManCount + " troops chosen");
            // The count limits and the canChangeStatusOfTroop filter go unchecked here, so onDone
            // gets the initial selection even past maxSelectableTroopCount or below
            // minSelectableTroopCount; the game's screen holds the player's choice to those
            // bounds.
            onDone(initialSelections);
        }

        public void SetBackgroundMeshName(string name)
        {
            BackgroundMeshName = name;
        }

        public void SetRepeatObjectList(IEnumerable<object> list)
        {
            _repeatObjects = list.ToList();
        }

        public IReadOnlyList<object> RepeatObjects => _repeatObjects;

        public object GetCurrentRepeatableObject()
        {
            return CurrentRepeatableIndex >= 0 && CurrentRepeatableIndex < _repeatObjects.Count ? _repeatObjects[CurrentRepeatableIndex] : null;
        }

        public object GetSelectedObject()
        {
            return SelectedRepeatableIndex >= 0 && SelectedRepeatableIndex < _repeatObjects.Count ? _repeatObjects[SelectedRepeatableIndex] : null;
        }
    }
}
