/*
 * Prefix that lets the patched method run only when the village's bound settlement has a Town;
 * otherwise the original is skipped.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;

namespace ROT.HarmonyPatches.Core
{
    class DefaultSettlementProsperityModelPatches
    {
        public static bool Prefix(Village village, ref ExplainedNumber result, bool includeDescriptions)
        {
            return village.Bound.Town != null;
        }
    }
}
