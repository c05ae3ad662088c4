// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class AddCompanionAction
    {
        public static void Apply(Clan clan, Hero companion)
        {
            companion.CompanionOf = clan;
            companion.Clan = clan;
            if (!clan.Companions.Contains(companion))
            {
                clan.Companions.Add(companion);
            }
        }
    }
}
