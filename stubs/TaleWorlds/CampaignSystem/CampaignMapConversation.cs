// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Conversation;

namespace TaleWorlds.CampaignSystem
{
    public static class CampaignMapConversation
    {
        public static void OpenConversation(ConversationCharacterData playerCharacterData, ConversationCharacterData conversationPartnerData)
        {
            Campaign.Current.ConversationManager.OpenConversation(playerCharacterData, conversationPartnerData);
        }
    }
}
