// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class MakePeaceAction
    {
        public static void Apply(IFaction faction1, IFaction faction2, int dailyTributeFrom1To2 = 0)
        {
            FactionManager.SetNeutral(faction1, faction2);
        }

        public static void ApplyPardonPlayer(IFaction kingdom)
        {
            Apply(kingdom, Clan.PlayerClan);
        }
    }
}
