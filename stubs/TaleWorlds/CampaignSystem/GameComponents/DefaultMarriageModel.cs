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

        // A clan leader keeps the clan; the spouse joins it.
        public override Clan GetClanAfterMarriage(Hero firstHero, Hero secondHero)
        {
            return secondHero.Clan?.Leader == secondHero ? secondHero.Clan : firstHero.Clan;
        }

        public override int GetEffectiveRelationIncrease(Hero firstHero, Hero secondHero)
        {
            return 0;
        }

        public override bool IsClanSuitableForMarriage(Clan clan)
        {
            return clan != null;
        }

        // A man and a woman, both adults and unmarried, of two different clans, not both leading their clans.
        public override bool IsCoupleSuitableForMarriage(Hero firstHero, Hero secondHero)
        {
            return firstHero.IsFemale != secondHero.IsFemale && (firstHero.Clan?.Leader != firstHero || secondHero.Clan?.Leader != secondHero) && IsSuitableForMarriage(firstHero) && IsSuitableForMarriage(secondHero) && firstHero.Clan != secondHero.Clan;
        }

        public override bool IsSuitableForMarriage(Hero hero)
        {
            return hero.IsAlive && hero.Spouse == null && hero.Age >= (hero.IsFemale ? MinimumMarriageAgeFemale : MinimumMarriageAgeMale);
        }

        public override float NpcCoupleMarriageChance(Hero firstHero, Hero secondHero)
        {
            return IsCoupleSuitableForMarriage(firstHero, secondHero) ? 1f : 0f;
        }

        public override bool ShouldNpcMarriageBetweenClansBeAllowed(Clan consideringClan, Clan targetClan)
        {
            return consideringClan != targetClan;
        }
    }
}
