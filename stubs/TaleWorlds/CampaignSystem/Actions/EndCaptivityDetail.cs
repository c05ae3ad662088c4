// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public enum EndCaptivityDetail
    {
        Ransom,
        ReleasedAfterPeace,
        ReleasedAfterBattle,
        ReleasedByEscape,
        ReleasedByChoice,
        Death
    }
}
