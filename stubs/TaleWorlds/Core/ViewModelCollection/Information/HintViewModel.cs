// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.Core.ViewModelCollection.Information
{
    public class HintViewModel : ViewModel
    {
        public HintViewModel()
            : this(TextObject.Empty)
        {
        }

        public HintViewModel(TextObject hintText)
        {
            HintText = hintText ?? TextObject.Empty;
        }

        public TextObject HintText { get; set; }

        public override string ToString()
        {
            return HintText.ToString();
        }
    }
}
