// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class MarriageModel : GameModel
    {
        public abstract int MinimumMarriageAgeMale { get; }
        public abstract int MinimumMarriageAgeFemale { get; }
        public abstract List<Hero> GetAdultChildrenSuitableForMarriage(Hero hero);
        public abstract Clan GetClanAfterMarriage(Hero firstHero, Hero secondHero);
        public abstract int GetEffectiveRelationIncrease(Hero firstHero, Hero secondHero);
        public abstract bool IsClanSuitableForMarriage(Clan clan);
        public abstract bool IsCoupleSuitableForMarriage(Hero firstHero, Hero secondHero);
        public abstract bool IsSuitableForMarriage(Hero hero);
        public abstract float NpcCoupleMarriageChance(Hero firstHero, Hero secondHero);
        public abstract bool ShouldNpcMarriageBetweenClansBeAllowed(Clan consideringClan, Clan targetClan);
    }
}
