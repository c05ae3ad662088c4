// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.Core.ViewModelCollection.Selector
{
    public class SelectorItemVM : ViewModel
    {
        public SelectorItemVM(TextObject s)
        {
            StringItem = s?.ToString();
        }

        public string StringItem { get; set; }

        public bool CanBeSelected { get; set; } = true;
    }
}
