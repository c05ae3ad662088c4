// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.MountAndBlade.ViewModelCollection.Inquiries
{
    public class MultiSelectionQueryPopUpVM : ViewModel
    {
        private readonly Action _closeQuery;
        private MultiSelectionInquiryData _data;

        public MultiSelectionQueryPopUpVM(Action closeQuery)
        {
            _closeQuery = closeQuery;
        }

        public string TitleText { get; set; }

        public string PopUpLabel { get; set; }

        public string ButtonOkLabel { get; set; }

        public string ButtonCancelLabel { get; set; }

        public bool IsButtonOkShown { get; set; }

        public bool IsButtonOkEnabled { get; set; }

        public bool IsButtonCancelShown { get; set; }

        public HotKey DoneInputKey { get; private set; }

        public HotKey CancelInputKey { get; private set; }

        public MBBindingList<InquiryElementVM> InquiryElements { get; } = new MBBindingList<InquiryElementVM>();

        public void SetData(MultiSelectionInquiryData data)
        {
            _data = data;
            TitleText = data.TitleText;
            PopUpLabel = data.DescriptionText;
            ButtonOkLabel = data.AffirmativeText;
            ButtonCancelLabel = data.NegativeText;
            IsButtonOkShown = true;
            IsButtonCancelShown = data.IsExitShown;
            InquiryElements.Clear();
            foreach (InquiryElement element in data.InquiryElements)
            {
                InquiryElements.Add(new InquiryElementVM(element, new TextObject(element.Hint ?? string.Empty)));
            }
            OnTick(0f);
        }

        public void ForceRefreshKeyVisuals()
        {
            RefreshValues();
        }

        public void SetCancelInputKey(HotKey hotKey)
        {
            CancelInputKey = hotKey;
        }

        public void SetDoneInputKey(HotKey hotKey)
        {
            DoneInputKey = hotKey;
        }

        public void OnTick(float dt)
        {
            if (_data != null)
            {
                int selectedCount = InquiryElements.Count(e => e.IsSelected);
                IsButtonOkEnabled = selectedCount >= _data.MinSelectableOptionCount && selectedCount <= _data.MaxSelectableOptionCount;
            }
        }

        public void ExecuteAffirmativeAction()
        {
            _data?.AffirmativeAction?.Invoke(SelectedElements());
            _closeQuery?.Invoke();
        }

        public void ExecuteNegativeAction()
        {
            _data?.NegativeAction?.Invoke(SelectedElements());
            _closeQuery?.Invoke();
        }

        private List<InquiryElement> SelectedElements()
        {
            return InquiryElements.Where(e => e.IsSelected).Select(e => e.InquiryElement).ToList();
        }
    }
}
