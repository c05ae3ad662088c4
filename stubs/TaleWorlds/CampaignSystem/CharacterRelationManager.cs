// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem
{
    public static class CharacterRelationManager
    {
        public static int GetHeroRelation(Hero hero1, Hero hero2)
        {
            return hero1 == null || hero2 == null ? 0 : hero1.GetRelation(hero2);
        }

        public static void SetHeroRelation(Hero hero1, Hero hero2, int value)
        {
            if (hero1 != null && hero2 != null)
            {
                hero1.SetPersonalRelation(hero2, value);
            }
        }
    }
}
