// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultMarriageModel : MarriageModel
    {
        public override int MinimumMarriageAgeMale => 0;

        public override int MinimumMarriageAgeFemale => 0;

        public override List<Hero> GetAdultChildrenSuitableForMarriage(Hero hero)
        {
            return new List<Hero>();
        }

        public override Clan GetClanAfterMarriage(Hero firstHero, Hero secondHero)
        {
            return null;
        }

        public override int GetEffectiveRelationIncrease(Hero firstHero, Hero secondHero)
        {
            return 0;
        }

        public override bool IsClanSuitableForMarriage(Clan clan)
        {
            return false;
        }

        public override bool IsCoupleSuitableForMarriage(Hero firstHero, Hero secondHero)
        {
            return false;
        }

        public override bool IsSuitableForMarriage(Hero hero)
        {
            return false;
        }

        public override float NpcCoupleMarriageChance(Hero firstHero, Hero secondHero)
        {
            return 0;
        }

        public override bool ShouldNpcMarriageBetweenClansBeAllowed(Clan consideringClan, Clan targetClan)
        {
            return false;
        }
    }
}
