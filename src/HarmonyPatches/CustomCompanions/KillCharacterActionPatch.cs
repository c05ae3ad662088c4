/*
 * Prefix on KillCharacterAction.ApplyInLabor that skips the death-in-labour action when the mother
 * is the hero held in ROTLords.DaenerysTargaryen, and lets it run for every other mother.
 */
using HarmonyLib;
using ROT.Misc;
using TaleWorlds.CampaignSystem.Actions;

#pragma warning disable

namespace ROT.HarmonyPatches.CustomCompanions
{
    class KillCharacterActionPatch
    {
        [HarmonyPatch(typeof(KillCharacterAction), "ApplyInLabor")]
        class ApplyInLabor
        {
            [HarmonyPrefix]
            static bool Prefix(TaleWorlds.CampaignSystem.Hero lostMother)
            {
                return (lostMother != ROTLords.DaenerysTargaryen);
            }
        }
    }
}
