/*
 * Takes over minor faction hero spawning for clans that have at least one template whose id
 * contains "ROTuniqueleader". The prefix works out how many living lords the clan lacks against
 * the model's hero limit. On the first call it spends that budget on unique-leader templates first
 * and then on the other templates, in list order. Any budget still left is filled by chance draws
 * from the non-unique templates. Heroes are built by a private helper that gives unique leaders
 * their template's age and name. Clans without such a template fall through to the game's own
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements;

#pragma warning disable

namespace ROT.HarmonyPatches.CustomCompanions
{
    [HarmonyPatch(typeof(HeroSpawnCampaignBehavior), "SpawnMinorFactionHeroes")]
    class HeroSpawnCampaignBehaviorPatches
    {
        private static readonly string ROTMercLeaderIdSubstring = "ROTuniqueleader";

        /// <summary>
        /// Returning true runs the original method and returning false skips it, which happens on
        /// every path once the clan has a unique-leader template.
        /// </summary>
        private static bool Prefix(Clan clan, bool firstTime)
        {
            if (!clan.MinorFactionCharacterTemplates.Any(character => IsUniqueMercLeader(character)))
                return true;
            // We need to override mod compatibility, because we directly control the spawn of our mercenaries.
            int remaining = Campaign.Current.Models.MinorFactionsModel.MinorFactionHeroLimit - clan.Lords.Count(x => x.IsAlive);
            // Example: a limit of 4 with 1 living lord gives 3; zero or a negative budget means
            // the clan is full and nothing spawns.
            if (remaining > 0)
            {
                // Spawn unique leaders.
                List<CharacterObject> uniqueLeaders = clan.MinorFactionCharacterTemplates.Where(character => IsUniqueMercLeader(character)).ToList();
                // Spawn the rest.
                List<CharacterObject> randomLeaders = clan.MinorFactionCharacterTemplates.Except(uniqueLeaders).ToList();

                // Example: with 2 unique templates and a budget of 3, both unique leaders spawn
                // and the first other template takes the last slot.
                if (firstTime)
                {
                    for (int i = 0; i < uniqueLeaders.Count && remaining > 0; i++)
                    {
                        CreateMinorFactionHeroFromTemplate(uniqueLeaders[i], clan);
                        remaining--;
                    }

                    for (int i = 0; i < randomLeaders.Count && remaining > 0; i++)
                    {
                        CreateMinorFactionHeroFromTemplate(randomLeaders[i], clan);
                        remaining--;
                    }
                }
                if (remaining > 0)
                {
                    // With no non-unique templates there is nothing to draw from, so the leftover
                    // budget goes unused.
                    if (clan.MinorFactionCharacterTemplates == null || randomLeaders.IsEmpty())
                    {
                        return false;
                    }
                    // Each leftover slot gets one independent roll against the daily spawn chance,
                    // so fewer heroes than the budget may appear and the same template can be
                    // drawn twice.
                    for (int i = 0; i < remaining; i++)
                    {
                        if (MBRandom.RandomFloat < Campaign.Current.Models.MinorFactionsModel.DailyMinorFactionHeroSpawnChance)
                        {
                            CreateMinorFactionHeroFromTemplate(randomLeaders.GetRandomElementInefficiently(), clan);
                        }
                    }
                }
            }
            return false;
        }

        // Most of this is stolen from the game to save us some effort from transpiler hell
        private static Hero CreateMinorFactionHeroFromTemplate(CharacterObject template, Clan faction)
        {
            // Some of our mercenary clan leaders are purposefully lacking an age, because they are dynamically generated.
            int age = (IsUniqueMercLeader(template) && template.Age != 0) ? (int)template.Age
                : (Campaign.Current.GameStarted ? 19 : -1);
            // Age rule: a unique leader with a nonzero template age keeps that age; every other
            // template gets 19 once the game has started and -1 before that, and the value is
            // passed to CreateSpecialHero.
            var hero = HeroCreator.CreateSpecialHero(template, null, faction, null, age);
            if (IsUniqueMercLeader(template))
            {
                // Unique leaders get a copy of their template's name text as both name arguments.
                hero.SetName(template.Name.CopyTextObject(), template.Name.CopyTextObject());
            }
            // Heroes made before the campaign starts are left NotSpawned, while later ones become
            // Active at once.
            hero.ChangeState(Campaign.Current.GameStarted ? Hero.CharacterStates.Active : Hero.CharacterStates.NotSpawned);
            hero.IsMinorFactionHero = true;

            return hero;
        }

        /// <summary>
        /// This is a plain substring test on the string id, so any id containing the marker counts,
        /// and it expects a non-null id.
        /// </summary>
        internal static bool IsUniqueMercLeader(CharacterObject character) => character.StringId.Contains(ROTMercLeaderIdSubstring);
    }
}
