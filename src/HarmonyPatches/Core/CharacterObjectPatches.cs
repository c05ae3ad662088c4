/*
 * After CharacterObject.CreateFrom returns, sets the new character's Race to the Race of the
 * character it was created from.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using HarmonyLib;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch(typeof(CharacterObject), "CreateFrom")]
    class CharacterObjectPatches
    {
        [HarmonyPostfix]
        public static void Postfix(ref CharacterObject __result, CharacterObject character)
        {
            __result.Race = character.Race;
        }
    }
}
