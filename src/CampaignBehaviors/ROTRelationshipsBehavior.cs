/*
 * Replaces the romance behavior's daily clan marriage check with its own. Each day it rebuilds a
 * list of heroes who can marry and are outside the player clan. On each clan's daily tick, every
 * lord of that clan who can marry is given a random suitable partner from that list. The match
 * happens only if the model's chance roll succeeds and neither person is in a romance at or past
 * the compatibility stage. At most one marriage is applied per clan per tick.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using Helpers;
using ROT.Misc;
using TaleWorlds.Library;

namespace ROT.CampaignBehaviors
{
    class ROTRelationshipsBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Candidate partners for every clan's check, rebuilt from scratch on each daily tick.
        /// </summary>
        private List<Hero> _unmarriedHeroes = new List<Hero>();

        public override void RegisterEvents()
        {
            // Removes the listeners the romance behavior registered on the clan tick, so only this
            // check handles clan marriages.
            CampaignEvents.DailyTickClanEvent.ClearListeners(Campaign.Current.GetCampaignBehavior<RomanceCampaignBehavior>());
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, CheckNPCMarriages);

            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, DailyTick);
        }

        private void DailyTick()
        {
            // Clearing first drops heroes who have since married or died instead of keeping them
            // as candidates.
            _unmarriedHeroes.Clear();

            foreach (var h in Hero.AllAliveHeroes)
            {
                if (h.CanMarry() && h.Clan != Clan.PlayerClan) _unmarriedHeroes.Add(h);
            }
        }

        private void CheckNPCMarriages(Clan clan)
        {
            var marriageModel = Campaign.Current.Models.MarriageModel;
            if (clan == Clan.PlayerClan || !marriageModel.IsClanSuitableForMarriage(clan))
            {
                return;
            }

            // Iterates a copy of the lords list rather than the live collection.
            foreach (var lord in clan.Lords.ToList())
            {
                if (!lord.CanMarry())
                {
                    continue;
                }

                var availableHeroes = _unmarriedHeroes.Where(h => marriageModel.IsCoupleSuitableForMarriage(lord, h));
                // A null result means no cached hero passed the model's couple test, and the lord
                // is skipped.
                var randomHero = availableHeroes.GetRandomElementInefficiently();

                if (randomHero == null) continue;

                var marrChance = marriageModel.NpcCoupleMarriageChance(lord, randomHero);
                // The chance must be positive and beat the roll; with a chance of 0.3 the couple
                // marries only when RandomFloat is below 0.3.
                if (!(marrChance > 0) || !(MBRandom.RandomFloat < marrChance)) continue;

                var alreadyEngaged = false;
                // A hero already in a courtship at the compatibility level or beyond is left to
                // that romance.
                foreach (var item in Romance.RomanticStateList)
                {
                    if (item.Level >= Romance.RomanceLevelEnum.CoupleDecidedThatTheyAreCompatible &&
                        (item.Person1 == lord || item.Person2 == lord || item.Person1 == randomHero ||
                         item.Person2 == randomHero))
                    {
                        alreadyEngaged = true;
                        break;
                    }
                }

                if (!alreadyEngaged)
                {
                    MarriageAction.Apply(lord, randomHero, true);
                    // Returning here ends this clan's processing for the day.
                    return;
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
            // The candidate list is saved with the campaign.
            dataStore.SyncData("_unmarriedHeroes", ref _unmarriedHeroes);
        }
    }
}
