// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;

namespace TaleWorlds.Core.ViewModelCollection.Generic
{
    public class StringItemWithHintVM : ViewModel
    {
        public string Text { get; set; }

        public HintViewModel Hint { get; set; }
    }
}
