/*
 * Prefix on the marriage offer behaviour's daily clan tick that lets the game's own method run
 * only when a candidate of the given clan and a candidate of the player clan form a couple the
 * marriage model finds suitable. A null clan or the player clan itself skips the tick outright.
 */
using HarmonyLib;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ComponentInterfaces;

namespace ROT.HarmonyPatches.NativeBugfixes
{
#pragma warning disable
    [HarmonyPatch]
    class MarriageCrash
    {
        [HarmonyPatch(typeof(MarriageOfferCampaignBehavior), "DailyTickClan")]
        public class Patch_MarriageOfferGeneration
        {
            private static bool Prefix(Clan __0)
            {
                Clan clan1 = __0;
                if (clan1 == null || clan1 == Clan.PlayerClan) return false;
                foreach (Hero hero1 in clan1.Heroes)
                {
                    if (!IsMarriageCandidate(hero1)) { continue; }
                    foreach (Hero hero2 in Clan.PlayerClan.Heroes)
                    {
                        if (!IsMarriageCandidate(hero2)) { continue; }
                        MarriageModel marriageModel = Campaign.Current.Models.MarriageModel;
                        if (marriageModel.IsCoupleSuitableForMarriage(hero1, hero2))
                        {
                            // One suitable pair is enough, so the search stops and the original
                            // tick runs.
                            return true;
                        }
                    }
                }
                return false;
            }

            private static bool IsMarriageCandidate(Hero hero)
            {
                // A candidate is non-null, alive, adult, unwounded, not disabled, at least 18,
                // unmarried and in a clan; failing any one of these excludes the hero.
                if (hero != null && hero.IsAlive && !hero.IsChild && !hero.IsWounded && !hero.IsDisabled && hero.Age >= 18f && hero.Spouse == null)
                {
                    return hero.Clan != null;
                }
                return false;
            }
        }
    }
#pragma warning restore
}
