// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;

namespace TaleWorlds.Core
{
    public class MultiSelectionInquiryData
    {
        /// <summary>
        /// soundEventPath and isSeachAvailable are accepted but dropped here, though the game's
        /// inquiry data keeps them.
        /// </summary>
        public MultiSelectionInquiryData(string titleText, string descriptionText, List<InquiryElement> inquiryElements, bool isExitShown, int minSelectableOptionCount, int maxSelectableOptionCount, string affirmativeText, string negativeText, Action<List<InquiryElement>> affirmativeAction, Action<List<InquiryElement>> negativeAction, string soundEventPath = "", bool isSeachAvailable = false)
        {
            TitleText = titleText;
            DescriptionText = descriptionText;
            InquiryElements = inquiryElements ?? new List<InquiryElement>();
            IsExitShown = isExitShown;
            MinSelectableOptionCount = minSelectableOptionCount;
            MaxSelectableOptionCount = maxSelectableOptionCount;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
        }

        public string TitleText { get; }

        public string DescriptionText { get; }

        public List<InquiryElement> InquiryElements { get; }

        public bool IsExitShown { get; }

        public int MinSelectableOptionCount { get; }

        public int MaxSelectableOptionCount { get; }

        public string AffirmativeText { get; }

        public string NegativeText { get; }

        public Action<List<InquiryElement>> AffirmativeAction { get; }

        public Action<List<InquiryElement>> NegativeAction { get; }
    }
}
