/*
 * Harmony postfix on the companion behaviour's template picker. Whenever the chosen template's
 * string id contains "ROTwanderer", the result is replaced with null, so that method never hands
 * such a template back to its caller.
 */
using System.Linq;
using Helpers;
using HarmonyLib;
using Extensions = TaleWorlds.Library.Extensions;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using TaleWorlds.Engine;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.BarterSystem;
using TaleWorlds.CampaignSystem.BarterSystem.Barterables;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.SaveSystem;
using SandBox.View.Map;
using SandBox.View;

#pragma warning disable

namespace ROT.HarmonyPatches.CustomCompanions
{
    [HarmonyPatch(typeof(CompanionsCampaignBehavior), "GetCompanionTemplateToSpawn")]
    class CompanionsCampaignBehaviorPatches
    {
        private static void Postfix(ref CharacterObject __result)
        {
            // Comparing the null-conditional chain with true makes a null result or null id count
            // as no match, and the original result is kept.
            if (__result?.StringId?.Contains("ROTwanderer") == true)
            {
                __result = null;
            }
        }
    }
}
