/*
 * Skips DiplomaticBartersBehavior.ConsiderDefection for any clan that holds at least one fief, so
 * only clans without fiefs go through the game's defection check.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch(typeof(DiplomaticBartersBehavior), "ConsiderDefection")]
    class DiplomaticBartersBehaviorPatch
    {
        [HarmonyPrefix]
        static bool Prefix(Clan clan1, Kingdom kingdom)
        {
            if (clan1.Fiefs.Count > 0)
            {
                return false;
            }
            return true;
        }
    }
}
