/*
 * Replaces the game's settlements distance cache path with settlements_distance_cache.bin in the
 * ModuleData folder of the ROT_Map module.
 */
using TaleWorlds.Core;
using HarmonyLib;
using SandBox;
using TaleWorlds.ModuleManager;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch(typeof(SettlementPositionScript), "SettlementsDistanceCacheFilePath", MethodType.Getter)]
    class SettlementPositionScriptPatches
    {
        [HarmonyPostfix]
        public static void Postfix(ref string __result)
        {
            __result = ModuleHelper.GetModuleFullPath("ROT_Map") + "/ModuleData/settlements_distance_cache.bin";
        }
    }
}
