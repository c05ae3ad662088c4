// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;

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
