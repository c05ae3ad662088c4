// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class DeclareWarAction
    {
        public enum DeclareWarDetail
        {
            Default,
            CausedByPlayerHostility,
            CausedByKingdomDecision,
            CausedByRebellion,
            CausedByCrimeRatingChange,
            CausedByKingdomCreation
        }

        public static void ApplyByDefault(IFaction faction1, IFaction faction2)
        {
            ApplyInternal(faction1, faction2, DeclareWarDetail.Default);
        }

        private static void ApplyInternal(IFaction faction1, IFaction faction2, DeclareWarDetail declareWarDetail)
        {
            if (faction1 == null || faction2 == null || faction1 == faction2 || FactionManager.IsAtWarAgainstFaction(faction1, faction2))
            {
                return;
            }
            FactionManager.DeclareWar(faction1, faction2);
            CampaignEventDispatcher.Instance.OnWarDeclared(faction1, faction2, declareWarDetail);
        }
    }
}
