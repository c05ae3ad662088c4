// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangeClanLeaderAction
    {
        public static void ApplyWithSelectedNewLeader(Clan clan, Hero newLeader)
        {
            clan.SetLeader(newLeader);
        }
    }
}
