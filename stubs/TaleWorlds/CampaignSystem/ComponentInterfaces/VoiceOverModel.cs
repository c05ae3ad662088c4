// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class VoiceOverModel : GameModel
    {
        public abstract string GetAccentClass(CultureObject culture, bool isHighClass);
        public abstract string GetSoundPathForCharacter(CharacterObject character, VoiceObject voiceObject);
    }
}
