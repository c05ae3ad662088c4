/*
 * Edits the cached pool of elite tournament reward items right after the game fills it. It first
 * removes a fixed list of item ids from the pool, then appends another fixed list. Harmony passes
 * the private cache field in through the parameter name with four underscores. The list received
 * is the same object the game keeps, so the changes made here stay in the cache for later reward
 * picks.
 */
using HarmonyLib;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.TournamentGames;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch(typeof(FightTournamentGame), "CachePossibleEliteRewardItems")]
    public class TourneyRewardsRemoval
    {
        private static void Postfix(MBList<ItemObject> ____possibleEliteRewardItemObjectsCache)
        {
            // Names of items to remove
            string[] namesToRemove = new string[]
            {
            // Weapons
            "winds_fury_sword_t3",
            "bone_crusher_mace_t3",
            "tyrhung_sword_t3",
            "pernach_mace_t3",
            "early_retirement_2hsword_t3",
            "black_heart_2haxe_t3",
            "knights_fall_mace_t3",
            "the_scalpel_sword_t3",
            "judgement_mace_t3",
            "dawnbreaker_sword_t3",
            "ambassador_sword_t3",

            // Armours
            "heavy_nasalhelm_over_imperial_mail",
            "sturgian_helmet_closed",
            "desert_mail_coif",
            "heavy_nasalhelm_over_imperial_mail",
            "plumed_nomad_helmet",
            "ridged_northernhelm",
            "special_camel",
            "western_crowned_helmet",
            "northern_warlord_helmet",
            "battania_warlord_pauldrons",
            "aserai_armor_02_b",
            "white_coat_over_mail",
            "spiked_helmet_with_facemask"
            };

            // Retrieve ItemObjects by name and remove them from the list
            foreach (var name in namesToRemove)
            {
                // A name with no loaded item returns null and is skipped. A name listed twice just
                // runs the check again and removes at most one more copy of the item.
                var item = MBObjectManager.Instance.GetObject<ItemObject>(name);
                if (item != null && ____possibleEliteRewardItemObjectsCache.Contains(item))
                {
                    ____possibleEliteRewardItemObjectsCache.Remove(item);
                }
            }

            // Items to add
            string[] namesToAdd = new string[]
            {
            "lannister_armor",
            "dayne_helmet",
            "dayne_armor",
            "riverlands_armor",
            "stark_sword_1",
            "ironborn_armor",
            "arakh",
            "reach_armor2",
            "stormlands_armor",
            "norvos_armor",
            "trident",
            "targ_armor",
            "braavosi_curiass",
            "volantis_light_armor",
            "ghiscari_armor",
            "sarnori_officer_helmet",
            "royce_armor",
            "lorathi_armor",
            "qohorik_armor",
            "samurai_armor",
            "baratheon_spear",
            "vale_armor",
            "unicorn3",
            "golden_company_armor2",
            "summer_helmet1",
            "frey_armor",
            "nightswatch_brigandine",
            "tyroshi_armor",
            "goldcloak_armor",
            "lyseni_armor",
            "umber_armor2",
            "dragonstone_plate",
            "myrish_helmet2",
            "dayne_helmet3",
            "rot_horse_armor21",
            "dorne_armor4",
            "harlaw_helmet",
            "blackwood_armor2",
            "thenn_scale_armor"};

            // Additions run after all removals, so an item appearing in both lists would still end
            // up in the pool.
            foreach (var name in namesToAdd)
            {
                // Ids that no loaded item matches return null and are skipped.
                var item = MBObjectManager.Instance.GetObject<ItemObject>(name);
                if (item != null)
                {
                    // Items are appended in array order after the entries the game cached.
                    ____possibleEliteRewardItemObjectsCache.Add(item);
                }
            }
        }
        
    }
}
