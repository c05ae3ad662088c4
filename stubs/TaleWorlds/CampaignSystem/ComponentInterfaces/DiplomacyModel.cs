// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class DiplomacyModel : GameModel
    {
        public abstract void GetHeroesForEffectiveRelation(Hero hero1, Hero hero2, out Hero effectiveHero1, out Hero effectiveHero2);
        public abstract bool IsClanEligibleToBecomeRuler(Clan clan);
    }
}
