// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.Core.ViewModelCollection.Information
{
    public class InquiryElementVM : ViewModel
    {
        public InquiryElementVM(InquiryElement elementData, TextObject hint)
        {
            InquiryElement = elementData;
            Text = elementData.Title;
            Hint = new HintViewModel(hint);
            IsEnabled = elementData.IsEnabled;
        }

        public InquiryElement InquiryElement { get; }

        public string Text { get; set; }

        public HintViewModel Hint { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsSelected { get; set; }
    }
}
