/*
 * Harmony postfix on DefaultDiplomacyModel's war-score calculation that looks for one reason text
 * by its localization ID and swaps in a setting-specific sentence, keeping the same ID.
 */
using HarmonyLib;
using JetBrains.Annotations;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.Localization;

namespace ROT.HarmonyPatches.Core;

internal class DefaultDiplomacyModelPatches
{
    [HarmonyPatch(typeof(DefaultDiplomacyModel), "GetScoreOfWarInternal")]
    internal class GetScoreOfWarInternal
    {
        [HarmonyPostfix]
        [UsedImplicitly]
        private static void Postfix
        (
            IFaction? factionDeclaresWar,
            IFaction? factionDeclaredWar,
            IFaction? evaluatingClan,
            bool evaluatingPeace,
            ref TextObject reason
        )
        {
            // A null reason is replaced by the empty text so the ID check below cannot dereference
            // null.
            reason ??= TextObject.Empty;

            if (reason.GetID() == "gsmmoKNd")
            {
                // The new value keeps the same ID prefix.
                reason.Value = "{=gsmmoKNd}The {ENEMY_KINGDOM_INFORMAL_NAME} will devour all of Westeros and Essos if we do not stop them.";
            }
        }
    }
}
