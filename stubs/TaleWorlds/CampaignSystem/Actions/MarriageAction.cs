// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class MarriageAction
    {
        public static void Apply(Hero firstHero, Hero secondHero, bool showNotification = true)
        {
            Clan clanAfterMarriage = Campaign.Current?.Models?.MarriageModel?.GetClanAfterMarriage(firstHero, secondHero) ?? firstHero.Clan;
            firstHero.Spouse = secondHero;
            secondHero.Spouse = firstHero;
            // A clan's leader stays with the clan he or she leads.
            foreach (Hero hero in new[] { firstHero, secondHero })
            {
                if (hero.Clan?.Leader != hero)
                {
                    hero.Clan = clanAfterMarriage;
                }
            }
            if (showNotification)
            {
                System.Console.WriteLine("[marriage] " + firstHero.Name + " and " + secondHero.Name + " are married");
            }
        }
    }
}
