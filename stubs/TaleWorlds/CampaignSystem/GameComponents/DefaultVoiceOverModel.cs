// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultVoiceOverModel : VoiceOverModel
    {
        public override string GetAccentClass(CultureObject culture, bool isHighClass)
        {
            return string.Empty;
        }

        public override string GetSoundPathForCharacter(CharacterObject character, VoiceObject voiceObject)
        {
            return string.Empty;
        }
    }
}
