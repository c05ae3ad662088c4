// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangeRelationAction
    {
        public enum ChangeRelationDetail
        {
            Default,
            Emissary
        }

        public static void ApplyPlayerRelation(Hero gainedRelationWith, int relation, bool affectRelatives = true, bool showQuickNotification = true)
        {
            ApplyInternal(Hero.MainHero, gainedRelationWith, relation, showQuickNotification, ChangeRelationDetail.Default);
        }

        public static void ApplyRelationChangeBetweenHeroes(Hero hero, Hero gainedRelationWith, int relationChange, bool showQuickNotification = true)
        {
            ApplyInternal(hero, gainedRelationWith, relationChange, showQuickNotification, ChangeRelationDetail.Default);
        }

        private static void ApplyInternal(Hero originalHero, Hero originalGainedRelationWith, int relationChange, bool showQuickNotification, ChangeRelationDetail detail)
        {
            if (originalHero == null || originalGainedRelationWith == null || originalHero == originalGainedRelationWith)
            {
                return;
            }
            // This stub neither clamps the sum nor raises an event, unlike the game, which keeps
            // relations between -100 and 100 and reports the change.
            originalHero.SetPersonalRelation(originalGainedRelationWith, originalHero.GetRelation(originalGainedRelationWith) + relationChange);
        }
    }
}
