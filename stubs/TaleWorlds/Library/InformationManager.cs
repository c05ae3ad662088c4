// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library
{
    public static class InformationManager
    {
        public static InquiryData CurrentInquiry { get; private set; }
        public static TextInquiryData CurrentTextInquiry { get; private set; }

        /// <summary>
        /// Printed to the console instead of shown in the game's message log.
        /// </summary>
        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }

        /// <summary>
        /// The inquiry is printed and kept in CurrentInquiry instead of shown as a popup;
        /// pauseGameActiveState and prioritize are ignored.
        /// </summary>
        public static void ShowInquiry(InquiryData data, bool pauseGameActiveState = false, bool prioritize = false)
        {
            CurrentInquiry = data;
            Console.WriteLine("[inquiry] " + data.TitleText);
            Console.WriteLine(data.Text);
            if (data.IsAffirmativeOptionShown)
            {
                Console.WriteLine("  yes: " + data.AffirmativeText);
            }
            if (data.IsNegativeOptionShown)
            {
                Console.WriteLine("  no: " + data.NegativeText);
            }
        }

        public static void ShowTextInquiry(TextInquiryData textData, bool pauseGameActiveState = false, bool prioritize = false)
        {
            CurrentTextInquiry = textData;
            Console.WriteLine("[text inquiry] " + textData.TitleText);
            Console.WriteLine(textData.Text);
            if (textData.IsAffirmativeOptionShown)
            {
                Console.WriteLine("  <text>: " + textData.AffirmativeText);
            }
            if (textData.IsNegativeOptionShown)
            {
                Console.WriteLine("  no: " + textData.NegativeText);
            }
        }

        /// <summary>
        /// Only flushes the console; there is no tooltip to hide.
        /// </summary>
        public static void HideTooltip()
        {
            Console.Out.Flush();
        }

        // Answers the open inquiry as the player would: runs the chosen option's action.
        public static bool AnswerInquiry(bool affirmative)
        {
            InquiryData data = CurrentInquiry;
            if (data == null || (affirmative ? !data.IsAffirmativeOptionShown : !data.IsNegativeOptionShown))
            {
                return false;
            }
            CurrentInquiry = null;
            (affirmative ? data.AffirmativeAction : data.NegativeAction)?.Invoke();
            return true;
        }

        public static bool AnswerTextInquiry(string text)
        {
            TextInquiryData data = CurrentTextInquiry;
            if (data == null)
            {
                return false;
            }
            if (text == null)
            {
                CurrentTextInquiry = null;
                data.NegativeAction?.Invoke();
                return true;
            }
            Tuple<bool, string> check = data.TextCondition?.Invoke(text);
            if (check != null && !check.Item1)
            {
                Console.WriteLine(check.Item2);
                return false;
            }
            CurrentTextInquiry = null;
            data.AffirmativeAction?.Invoke(text);
            return true;
        }
    }
}
