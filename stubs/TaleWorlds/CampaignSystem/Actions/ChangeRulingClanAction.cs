// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangeRulingClanAction
    {
        public static void Apply(Kingdom kingdom, Clan clan)
        {
            kingdom.RulingClan = clan;
            if (clan.Kingdom != kingdom)
            {
                clan.Kingdom = kingdom;
            }
        }
    }
}
