/*
 * Prefix on the stolen-goods issue's ConditionsHold that skips the original and reports false when
 * the issue giver is not in a settlement with a town. Otherwise the original runs and sets its own
 * result.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem.Issues;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;

namespace ROT.HarmonyPatches.NativeCrashfixes
{
#pragma warning disable
    [HarmonyPatch]
    class GangLeadersIssue
    {
        [HarmonyPrefix]
        [HarmonyPatch(typeof(GangLeaderNeedsToOffloadStolenGoodsIssueBehavior), "ConditionsHold")]
        private static bool Prefix(
            Hero issueGiver,
            ref Settlement selectedHideout,
            ref bool __result)
        {
            // The result is preset here so that a skipped call still reports false, because the
            // original no longer writes it on that path.
            __result = false;
            if (issueGiver?.CurrentSettlement?.Town == null)
            {
                return false;
            }

            return true;
        }
    }
#pragma warning restore
}
