// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultMarriageModel : MarriageModel
    {
        public override int MinimumMarriageAgeMale => 18;

        public override int MinimumMarriageAgeFemale => 18;

        public override List<Hero> GetAdultChildrenSuitableForMarriage(Hero hero)
        {
            return new List<Hero>();
        }

        // The couple lives in the clan the second hero leads, or else in the first hero's.
        public override Clan GetClanAfterMarriage(Hero firstHero, Hero secondHero)
        {
            return secondHero.Clan?.Leader == secondHero && firstHero.Clan?.Leader != firstHero ? secondHero.Clan : firstHero.Clan;
        }

        public override int GetEffectiveRelationIncrease(Hero firstHero, Hero secondHero)
        {
            return 0;
        }

        public override bool IsClanSuitableForMarriage(Clan clan)
        {
            return clan != null;
        }

        // A man and a woman, both adult and unmarried, of two different clans.
        public override bool IsCoupleSuitableForMarriage(Hero firstHero, Hero secondHero)
        {
            return firstHero.IsFemale != secondHero.IsFemale && IsSuitableForMarriage(firstHero) && IsSuitableForMarriage(secondHero) && firstHero.Clan != secondHero.Clan;
        }

        public override bool IsSuitableForMarriage(Hero hero)
        {
            return hero.IsAlive && hero.Spouse == null && hero.Age >= (hero.IsFemale ? MinimumMarriageAgeFemale : MinimumMarriageAgeMale);
        }

        // A suitable couple marries on a given day with a small chance.
        public override float NpcCoupleMarriageChance(Hero firstHero, Hero secondHero)
        {
            return IsCoupleSuitableForMarriage(firstHero, secondHero) ? 0.02f : 0f;
        }

        public override bool ShouldNpcMarriageBetweenClansBeAllowed(Clan consideringClan, Clan targetClan)
        {
            return consideringClan != targetClan;
        }
    }
}
