// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade;

namespace SandBox.Conversation
{
    public static class ConversationMission
    {
        public static Agent OneToOneConversationAgent { get; set; }
    }
}
