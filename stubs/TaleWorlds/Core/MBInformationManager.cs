// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.Core
{
    public static class MBInformationManager
    {
        public static event Action<InformationData> OnAddMapNotice;

        public static MultiSelectionInquiryData CurrentMultiSelectionInquiry { get; private set; }

        public static SceneNotificationData CurrentSceneNotification { get; private set; }

        /// <summary>
        /// extraTimeInMs and soundEventPath are ignored and the text only goes to the console,
        /// where the game shows it on screen and can play the sound.
        /// </summary>
        public static void AddQuickInformation(TextObject message, int extraTimeInMs = 0, BasicCharacterObject announcerCharacter = null, string soundEventPath = "")
        {
            string speaker = announcerCharacter?.Name?.ToString();
            Console.WriteLine(string.IsNullOrEmpty(speaker) ? "[quick] " + message : "[quick] " + speaker + ": " + message);
        }

        public static void AddNotice(InformationData data)
        {
            Console.WriteLine("[notice] " + data?.DescriptionText);
            OnAddMapNotice?.Invoke(data);
        }

        /// <summary>
        /// pauseGameActiveState and prioritize are ignored, and the inquiry is only printed and
        /// stays open until AnswerMultiSelectionInquiry is called, where the game shows a popup for
        /// the player.
        /// </summary>
        public static void ShowMultiSelectionInquiry(MultiSelectionInquiryData data, bool pauseGameActiveState = false, bool prioritize = false)
        {
            CurrentMultiSelectionInquiry = data;
            Console.WriteLine("[inquiry] " + data.TitleText);
            if (!string.IsNullOrEmpty(data.DescriptionText))
            {
                Console.WriteLine(data.DescriptionText);
            }
            for (int i = 0; i < data.InquiryElements.Count; i++)
            {
                InquiryElement element = data.InquiryElements[i];
                Console.WriteLine("  " + i + ": " + element.Title + (element.IsEnabled ? string.Empty : " (disabled)") + (string.IsNullOrEmpty(element.Hint) ? string.Empty : " - " + element.Hint));
            }
            Console.WriteLine("  choose " + data.MinSelectableOptionCount + "-" + data.MaxSelectableOptionCount + ": " + data.AffirmativeText + (data.IsExitShown ? " / " + data.NegativeText : string.Empty));
        }

        // Answers the open multi-selection inquiry as the player would; no indices means cancel.
        public static bool AnswerMultiSelectionInquiry(IList<int> chosenIndices)
        {
            MultiSelectionInquiryData data = CurrentMultiSelectionInquiry;
            if (data == null)
            {
                return false;
            }
            if (chosenIndices == null || chosenIndices.Count == 0)
            {
                if (!data.IsExitShown)
                {
                    return false;
                }
                CurrentMultiSelectionInquiry = null;
                data.NegativeAction?.Invoke(new List<InquiryElement>());
                return true;
            }
            List<InquiryElement> chosen = chosenIndices.Distinct()
                .Where(i => i >= 0 && i < data.InquiryElements.Count && data.InquiryElements[i].IsEnabled)
                .Select(i => data.InquiryElements[i]).ToList();
            if (chosen.Count < data.MinSelectableOptionCount || chosen.Count > data.MaxSelectableOptionCount || chosen.Count != chosenIndices.Distinct().Count())
            {
                Console.WriteLine("Choose " + data.MinSelectableOptionCount + "-" + data.MaxSelectableOptionCount + " enabled options.");
                return false;
            }
            CurrentMultiSelectionInquiry = null;
            data.AffirmativeAction?.Invoke(chosen);
            return true;
        }

        // The notification's scene is loaded with its entities' scripts while it shows.
        public static void ShowSceneNotification(SceneNotificationData data)
        {
            Console.WriteLine("[scene " + data.SceneID + "] " + data.TitleText);
            _notificationScene = new Scene(data.SceneID);
            // With no negative option the affirmative action runs at once, while the game keeps
            // the notification open until the player confirms it.
            if (!data.IsNegativeOptionShown)
            {
                Console.WriteLine("  " + data.AffirmativeText);
                OnAffirmativeAction(data);
                return;
            }
            CurrentSceneNotification = data;
            Console.WriteLine("  yes: " + data.AffirmativeText);
            Console.WriteLine("  no: " + data.NegativeText);
        }

        public static bool AnswerSceneNotification(bool affirmative)
        {
            SceneNotificationData data = CurrentSceneNotification;
            if (data == null)
            {
                return false;
            }
            CurrentSceneNotification = null;
            if (affirmative)
            {
                OnAffirmativeAction(data);
            }
            else
            {
                CloseNotificationScene();
            }
            return true;
        }

        private static Scene _notificationScene;

        private static void OnAffirmativeAction(SceneNotificationData data)
        {
            data.OnAffirmativeAction();
            foreach (GameEntity entity in _notificationScene.Entities)
            {
                foreach (ParticleSystem particles in entity.Components.OfType<ParticleSystem>())
                {
                    Console.WriteLine("  [scene " + data.SceneID + "] " + particles.Name + " plays on " + entity.Name);
                }
            }
            CloseNotificationScene();
        }

        private static void CloseNotificationScene()
        {
            foreach (GameEntity entity in _notificationScene.Entities.ToList())
            {
                entity.Remove(0);
            }
        }
    }
}
