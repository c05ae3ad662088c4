/*
 * Wraps the previous voice-over model. When no voice object is given, it returns a custom file
 * named after the current conversation sentence's ID if that file exists. Otherwise it forwards to
 * the previous model and caches the answer per character, and per voice object when one is given.
 * Cached entries are never removed, including null results.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.Models
{
    /// <summary>
    /// VoiceOverModel that handles custom sound paths.
    /// </summary>
    internal class ROTVoiceOverModel : VoiceOverModel
    {
        /// <summary>
        /// The model this one wraps. It gets all accent lookups and every sound path not served by
        /// a custom file.
        /// </summary>
        private readonly VoiceOverModel _previousModel;
        private readonly Dictionary<CharacterObject, Dictionary<VoiceObject, string>> _soundPathCache = new();
        private readonly Dictionary<CharacterObject, string> _nullVoiceObjectPathCache = new();


        public ROTVoiceOverModel(VoiceOverModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override string GetAccentClass(CultureObject culture, bool isHighClass)
        {
            return _previousModel.GetAccentClass(culture, isHighClass);
        }

        public override string GetSoundPathForCharacter(CharacterObject character, VoiceObject voiceObject)
        {
            if (voiceObject is null)
            {
                // Reads ConversationManager's private _currentSentenceText by reflection, because
                // the sentence's ID names the custom file.
                var currentSentenceText = (TextObject)AccessTools.Field(typeof(ConversationManager), "_currentSentenceText")
                    .GetValue(Campaign.Current.ConversationManager);
                if (!TextObject.IsNullOrEmpty(currentSentenceText))
                {
                    // The path is built from the "ROT-Content" module as
                    // ModuleData/ROTVoiceovers/<sentence ID>.ogg. The file check is made on every
                    // call and never cached, so the file can differ per sentence.
                    var soundFileName = Path.Combine(Utilities.GetFullModulePath("ROT-Content"), "ModuleData/ROTVoiceovers/" + currentSentenceText.GetID() + ".ogg");
                    if (File.Exists(soundFileName))
                    {
                        return soundFileName;
                    }
                }
            }

            if (character is null)
            {
                // A null character is forwarded every time without caching, since it cannot be a
                // dictionary key.
                return _previousModel.GetSoundPathForCharacter(character, voiceObject);
            }

            if (voiceObject is null)
            {
                // For a null voice object, the fallback path is stored once per character and
                // reused for every later sentence.
                if (!_nullVoiceObjectPathCache.ContainsKey(character))
                {
                    _nullVoiceObjectPathCache.Add(character, _previousModel.GetSoundPathForCharacter(character, voiceObject));
                }
                return _nullVoiceObjectPathCache[character];
            }

            // Two-level cache: one dictionary per character, keyed by voice object, filled lazily
            // from the previous model.
            if (!_soundPathCache.ContainsKey(character))
            {
                _soundPathCache.Add(character, new Dictionary<VoiceObject, string>());
            }

            if (!_soundPathCache[character].ContainsKey(voiceObject))
            {
                _soundPathCache[character].Add(voiceObject, _previousModel.GetSoundPathForCharacter(character, voiceObject));
            }
            return _soundPathCache[character][voiceObject];
        }
    }
}
