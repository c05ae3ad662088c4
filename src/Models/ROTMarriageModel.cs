/*
 * Wraps the marriage model and tightens who may marry whom, asking the previous model only after
 * its own checks pass. Single heroes are excluded by a fixed list, by being undead, or by serving
 * in the Night's Watch. Whole clans are excluded when they are in the Night's Watch or are White
 * Walkers. Couples are split into great and lesser houses, with separate rules for each. Any
 * pairing with the main hero skips these extra rules once the clan-leader check passes.
 */
using System;
using System.Collections.Generic;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;

namespace ROT.Models
{
    internal class ROTMarriageModel : MarriageModel
    {
        private readonly MarriageModel _previousModel;
        /// <summary>
        /// Built on the first call to IsSuitableForMarriage rather than in the constructor, then
        /// reused on later calls.
        /// </summary>
        private List<Hero> _unmarriableHeroes;

        public ROTMarriageModel(MarriageModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int MinimumMarriageAgeMale => _previousModel.MinimumMarriageAgeMale;

        public override int MinimumMarriageAgeFemale => _previousModel.MinimumMarriageAgeFemale;

        public override List<Hero> GetAdultChildrenSuitableForMarriage(Hero hero)
        {
            return _previousModel.GetAdultChildrenSuitableForMarriage(hero);
        }

        public override Clan GetClanAfterMarriage(Hero firstHero, Hero secondHero)
        {
            return _previousModel.GetClanAfterMarriage(firstHero, secondHero);
        }

        public override int GetEffectiveRelationIncrease(Hero firstHero, Hero secondHero)
        {
            return _previousModel.GetEffectiveRelationIncrease(firstHero, secondHero);
        }

        public override bool IsClanSuitableForMarriage(Clan clan)
        {
            if (ReferenceEquals(clan.Kingdom, ROTKingdoms.NightsWatch)) return false;
            
            if (clan.IsWhiteWalker()) return false;
            
            return _previousModel.IsClanSuitableForMarriage(clan);
        }

        public override bool IsCoupleSuitableForMarriage(Hero firstHero, Hero secondHero)
        {
            // Runs first for every couple, the main hero's included, so a hero whose clan is null
            // or has no leader can never marry.
            if (!ShouldNpcMarriageBetweenClansBeAllowed(firstHero.Clan, secondHero.Clan)) return false;
            
            if (ReferenceEquals(firstHero, Hero.MainHero) || ReferenceEquals(secondHero, Hero.MainHero))
            {
                return _previousModel.IsCoupleSuitableForMarriage(firstHero, secondHero);
            }

            // Couples not including the main hero are refused when more than 25 years apart. Ages
            // 20 and 46 fail; 20 and 45 pass.
            if (Math.Abs(firstHero.Age - secondHero.Age) > 25) return false;
            
            var firstIsGreat = IsGreatHouse(firstHero);
            var secondIsGreat = IsGreatHouse(secondHero);
            // Two great houses may marry only if they are not at war, both have a home settlement,
            // and both homes lie on the same side of the Wall.
            if (firstIsGreat && secondIsGreat)
            {
                if (FactionManager.IsAtWarAgainstFaction(firstHero.MapFaction, secondHero.MapFaction)) return false;
                
                if(firstHero.HomeSettlement == null || secondHero.HomeSettlement == null) return false;
                
                if (ROTUtilities.IsBeyondTheWall(firstHero.HomeSettlement.Position2D) != ROTUtilities.IsBeyondTheWall(secondHero.HomeSettlement.Position2D)) return false;
                
                return _previousModel.IsCoupleSuitableForMarriage(firstHero, secondHero);
            }
            
            // A great house never marries a lesser house.
            if (firstIsGreat != secondIsGreat) return false;
            
            // Lesser houses of the same culture go straight to the previous model, skipping the
            // distance, war, Westerosi and Wall checks below.
            if (ReferenceEquals(firstHero.Culture, secondHero.Culture)) return _previousModel.IsCoupleSuitableForMarriage(firstHero, secondHero);
            
            if(firstHero.HomeSettlement == null || secondHero.HomeSettlement == null) return false;
            
            // Home settlements more than 200 map units apart rule the couple out.
            if (firstHero.HomeSettlement.Position2D.Distance(secondHero.HomeSettlement.Position2D) > 200) return false;
            
            if (FactionManager.IsAtWarAgainstFaction(firstHero.MapFaction, secondHero.MapFaction)) return false;

            if (firstHero.IsWesterosi() != secondHero.IsWesterosi()) return false;

            if (ROTUtilities.IsBeyondTheWall(firstHero.HomeSettlement.Position2D) != ROTUtilities.IsBeyondTheWall(secondHero.HomeSettlement.Position2D)) return false;

            return _previousModel.IsCoupleSuitableForMarriage(firstHero, secondHero);
        }

        /// <summary>
        /// Player-clan heroes are never great and Lannister heroes always are. Any other
        /// non-Westerosi hero is never great. A Westerosi hero counts only if their clan leader
        /// rules a kingdom, excluding the Free Folk, Skagos and Dragonstone kingdoms and the
        /// Greyjoy clan.
        /// </summary>
        private bool IsGreatHouse(Hero hero)
        {
            if (ReferenceEquals(hero.Clan, Clan.PlayerClan)) return false;
            if (ReferenceEquals(hero.Clan, ROTClans.Lannister)) return true;
            if (!hero.IsWesterosi()) return false;

            return hero.Clan?.Leader?.IsKingdomLeader == true && !ReferenceEquals(hero.Clan?.Kingdom, ROTKingdoms.FreeFolk) && !ReferenceEquals(hero.Clan?.Kingdom, ROTKingdoms.Skagos) && !ReferenceEquals(hero.Clan?.Kingdom, ROTKingdoms.Dragonstone) && !ReferenceEquals(hero.Clan, ROTClans.Greyjoy);
        }

        public override bool IsSuitableForMarriage(Hero hero)
        {
            _unmarriableHeroes ??= new List<Hero>()
            {
                ROTLords.GreyWorm, ROTLords.Melisandre, ROTLords.MerynTrant, ROTLords.ManceRayder,
                ROTLords.OsmundKettleblack, ROTLords.GregorClegane, ROTLords.BarristanSelmy, ROTLords.BorosBlount,
                ROTLords.BlackRat, ROTLords.RedBat, ROTLords.DaenerysTargaryen, ROTLords.JorahMormont
            }; 
            if (_unmarriableHeroes.Contains(hero)) return false;
            
            if (hero.IsWight()) return false;
            
            if (hero.IsWhiteWalker()) return false;
            
            if(ReferenceEquals(hero.Clan?.Kingdom, ROTKingdoms.NightsWatch)) return false;
            
            return _previousModel.IsSuitableForMarriage(hero);
        }

        public override float NpcCoupleMarriageChance(Hero firstHero, Hero secondHero)
        {
            return _previousModel.NpcCoupleMarriageChance(firstHero, secondHero);
        }

        public override bool ShouldNpcMarriageBetweenClansBeAllowed(Clan consideringClan, Clan targetClan)
        {
            // Both clans and both leaders must exist before the previous model is asked.
            return consideringClan?.Leader != null && targetClan?.Leader != null && _previousModel.ShouldNpcMarriageBetweenClansBeAllowed(consideringClan, targetClan);
        }
    }
}
