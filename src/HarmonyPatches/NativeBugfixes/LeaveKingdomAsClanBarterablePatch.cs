/*
 * Prefix on LeaveKingdomAsClanBarterable.Apply that lets the original run only when the original
 * owner, its clan and that clan's kingdom are all non-null; otherwise the apply is skipped.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem.BarterSystem.Barterables;

namespace ROT.HarmonyPatches.NativeBugfixes
{
#pragma warning disable
    [HarmonyPatch]
    class LeaveKingdomAsClanBarterablePatch
    {
        [HarmonyPrefix]
        [HarmonyPatch(typeof(LeaveKingdomAsClanBarterable), "Apply")]
        private static bool Fix(LeaveKingdomAsClanBarterable __instance)
        {
            return __instance.OriginalOwner?.Clan?.Kingdom != null;
        }
    }
#pragma warning restore
}
