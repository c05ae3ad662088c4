// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Party
{
    public enum AiBehavior
    {
        None,
        Hold,
        GoToSettlement,
        AssaultSettlement,
        RaidSettlement,
        BesiegeSettlement,
        EngageParty,
        EscortParty,
        GoAroundParty,
        GoToPoint,
        FleeToPoint,
        FleeToGate,
        FleeToParty,
        PatrolAroundPoint,
        DefendSettlement,
        JoinParty
    }
}
