// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem
{
    public enum ConversationContext
    {
        Default,
        CapturedLord,
        FreeOrCapturePrisonerHero,
        FreedHero,
        PrisonerRecruitment
    }
}
