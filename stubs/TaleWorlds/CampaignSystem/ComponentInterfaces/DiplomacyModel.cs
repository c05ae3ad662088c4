// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class DiplomacyModel : GameModel
    {
        public abstract void GetHeroesForEffectiveRelation(Hero hero1, Hero hero2, out Hero effectiveHero1, out Hero effectiveHero2);
        public abstract bool IsClanEligibleToBecomeRuler(Clan clan);
        public abstract float GetScoreOfWar(IFaction factionDeclaresWar, IFaction factionDeclaredWar, IFaction evaluatingClan, out TextObject reason);
        public abstract float GetScoreOfClanToJoinKingdom(Clan clan, Kingdom kingdom);
    }
}
