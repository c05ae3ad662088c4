// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultDiplomacyModel : DiplomacyModel
    {
        public override void GetHeroesForEffectiveRelation(Hero hero1, Hero hero2, out Hero effectiveHero1, out Hero effectiveHero2)
        {
            effectiveHero1 = hero1;
            effectiveHero2 = hero2;
        }

        public override bool IsClanEligibleToBecomeRuler(Clan clan)
        {
            return clan != null;
        }

        public float GetScoreOfWar(IFaction factionDeclaresWar, IFaction factionDeclaredWar, IFaction evaluatingClan, out TextObject reason)
        {
            return GetScoreOfWarInternal(factionDeclaresWar, factionDeclaredWar, evaluatingClan, false, out reason);
        }

        private float GetScoreOfWarInternal(IFaction factionDeclaresWar, IFaction factionDeclaredWar, IFaction evaluatingClan, bool evaluatingPeace, out TextObject reason)
        {
            reason = TextObject.Empty;
            return evaluatingPeace ? 0f : -1000f;
        }

        public float GetScoreOfClanToJoinKingdom(Clan clan, Kingdom kingdom)
        {
            return clan != null && kingdom != null ? 0f : -1f;
        }
    }
}
