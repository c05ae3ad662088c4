/*
 * Postfix on the Mission.InitializerRecord getter that fixes the campaign atmosphere time of day
 * for scenes whose name starts with "ROT_": 22 at night and 12 otherwise.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace ROT.HarmonyPatches.TimeLock
{
#pragma warning disable
    [HarmonyPatch(typeof(Mission), "InitializerRecord")]
    [HarmonyPatch(MethodType.Getter)]
    class MissionPatch
    {
        [HarmonyPostfix]
        private static void Postfix(ref MissionInitializerRecord __result)
        {
            if (__result.SceneName.StartsWith("ROT_"))
            {
                // When there is no current campaign the test is false, so the time becomes 12.
                __result.AtmosphereOnCampaign.TimeInfo.TimeOfDay = Campaign.Current?.IsNight == true ? 22 : 12;
            }
        }
    }
#pragma warning restore
}
