// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Conversation
{
    /// <summary>
    /// Lines and numbered options are printed to the console and the player picks an option by
    /// index, whereas the game's manager shows them in its conversation screen.
    /// </summary>
    public class ConversationManager
    {
        private readonly List<ConversationSentence> _sentences = new List<ConversationSentence>();

        private readonly List<(ConversationSentence Sentence, object RepeatObject, TextObject Text)> _playerOptions = new List<(ConversationSentence, object, TextObject)>();

        private TextObject _currentSentenceText;

        private string _currentToken;

        private string _waitingToken;

        public bool IsConversationInProgress { get; private set; }

        public ConversationCharacterData PlayerData { get; private set; }

        public ConversationCharacterData ConversationPartnerData { get; private set; }

        public IReadOnlyList<ConversationSentence> Sentences => _sentences;

        public IEnumerable<ConversationSentence> PlayerOptions => _playerOptions.Select(o => o.Sentence);

        public void AddDialogLine(ConversationSentence sentence)
        {
            _sentences.Add(sentence);
        }

        public void OpenConversation(ConversationCharacterData playerCharacterData, ConversationCharacterData conversationPartnerData)
        {
            PlayerData = playerCharacterData;
            ConversationPartnerData = conversationPartnerData;
            IsConversationInProgress = true;
            CharacterObject.OneToOneConversationCharacter = conversationPartnerData.Character;
            Console.WriteLine("[conversation] with " + conversationPartnerData.Character?.Name);
            ContinueFrom("start");
        }

        public void ChoosePlayerOption(int index)
        {
            if (_waitingToken != null)
            {
                Console.WriteLine("[conversation] answer the inquiry first");
                return;
            }
            if (!IsConversationInProgress || index < 0 || index >= _playerOptions.Count)
            {
                Console.WriteLine("[conversation] no option " + index);
                return;
            }
            var option = _playerOptions[index];
            ConversationSentence.CurrentProcessedRepeatObject = option.RepeatObject;
            if (!option.Sentence.RunClickableCondition(out TextObject explanation))
            {
                Console.WriteLine("[conversation] option disabled" + (explanation != null ? ": " + explanation : ""));
                return;
            }
            ConversationSentence.SelectedRepeatObject = option.RepeatObject;
            _currentSentenceText = option.Text;
            Console.WriteLine("[player] " + option.Text);
            option.Sentence.RunConsequence();
            ContinueFrom(option.Sentence.OutputToken);
        }

        // The conversation waits while an inquiry opened by a line is unanswered, as the host's
        // modal popup holds the dialog; answering it lets the conversation go on.
        public void ContinueConversation()
        {
            if (IsConversationInProgress && _waitingToken != null)
            {
                string token = _waitingToken;
                _waitingToken = null;
                ContinueFrom(token);
            }
        }

        private static bool IsInquiryOpen => InformationManager.CurrentInquiry != null || InformationManager.CurrentTextInquiry != null || MBInformationManager.CurrentMultiSelectionInquiry != null;

        public void EndConversation()
        {
            IsConversationInProgress = false;
            _waitingToken = null;
            CharacterObject.OneToOneConversationCharacter = null;
            _playerOptions.Clear();
            _currentToken = null;
            Console.WriteLine("[conversation] ended");
        }

        private void ContinueFrom(string token)
        {
            for (int guard = 0; guard < 100 && IsConversationInProgress; guard++)
            {
                _currentToken = token;
                if (IsInquiryOpen)
                {
                    _waitingToken = token;
                    Console.WriteLine("[conversation] waits for the inquiry to be answered");
                    return;
                }
                if (token == "close_window" || token == null)
                {
                    EndConversation();
                    return;
                }
                ConversationSentence line = _sentences.Where(s => !s.IsPlayer && s.InputToken == token).OrderByDescending(s => s.Priority).FirstOrDefault(s => s.RunCondition());
                if (line != null)
                {
                    _currentSentenceText = line.Text;
                    Console.WriteLine("[npc] " + line.Text);
                    // The voice path is only printed here, where the game plays the sound.
                    string voice = Campaign.Current.Models.VoiceOverModel.GetSoundPathForCharacter(CharacterObject.OneToOneConversationCharacter, null);
                    if (!string.IsNullOrEmpty(voice))
                    {
                        Console.WriteLine("[voice] " + voice);
                    }
                    line.RunConsequence();
                    token = line.OutputToken;
                    continue;
                }
                CollectPlayerOptions(token);
                if (_playerOptions.Count == 0)
                {
                    EndConversation();
                    return;
                }
                for (int i = 0; i < _playerOptions.Count; i++)
                {
                    // A repeated line's clickable condition reads the object it repeats over.
                    ConversationSentence.CurrentProcessedRepeatObject = _playerOptions[i].RepeatObject;
                    bool clickable = _playerOptions[i].Sentence.RunClickableCondition(out TextObject explanation);
                    Console.WriteLine("  " + i + ": " + _playerOptions[i].Text + (clickable ? "" : " (disabled" + (explanation != null ? ": " + explanation : "") + ")"));
                }
                return;
            }
        }

        private void CollectPlayerOptions(string token)
        {
            _playerOptions.Clear();
            foreach (ConversationSentence sentence in _sentences.Where(s => s.IsPlayer && s.InputToken == token).OrderByDescending(s => s.Priority))
            {
                if (sentence.IsRepeatable)
                {
                    int count = 0;
                    foreach (object repeatObject in ConversationSentence.ObjectsToRepeatOver.ToList())
                    {
                        if (count >= ConversationSentence.MaxRepeatedDialogsInConversation)
                        {
                            break;
                        }
                        ConversationSentence.CurrentProcessedRepeatObject = repeatObject;
                        ConversationSentence.SelectedRepeatLine = sentence.Text.CopyTextObject();
                        if (sentence.RunCondition())
                        {
                            _playerOptions.Add((sentence, repeatObject, ConversationSentence.SelectedRepeatLine));
                            count++;
                        }
                    }
                    ConversationSentence.CurrentProcessedRepeatObject = null;
                }
                else if (sentence.RunCondition())
                {
                    _playerOptions.Add((sentence, null, sentence.Text));
                }
            }
        }
    }
}
