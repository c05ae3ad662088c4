/*
 * Rewrites the IL of MapScene.Load as it streams through. The "Main_map" string literal becomes
 * "modded_main_map". Each Ldloca_S raises a counter and turns on a flag, and the next Stfld turns
 * the flag off. While the flag is on, Ldc_I4_0 after the second or fourth Ldloca_S becomes
 * Ldc_I4_1, so those false values turn true.
 */
using HarmonyLib;
using SandBox;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using System.Reflection.Emit;

namespace ROT.HarmonyPatches.AurelianMapFix
{
    [HarmonyPatch(typeof(MapScene), "Load")]
    public static class Patch
    {
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Starts at -1, so the first Ldloca_S makes it 0 and the targeted occurrences 1 and 3
            // are the second and fourth.
            int truthOccurrence = -1;
            bool truthFlag = false;
            foreach (CodeInstruction instruction in instructions)
            {
                if (instruction.opcode == OpCodes.Ldstr && instruction.OperandIs("Main_map"))
                {
                    instruction.operand = "modded_main_map";
                }
                else if (instruction.opcode == OpCodes.Ldloca_S) //updates if we reach a new loadlocal operation
                {
                    truthOccurrence++;
                    truthFlag = true;
                }
                else if (instruction.opcode == OpCodes.Stfld) //we should always switch off truth if we previously used a ldloca_s
                {
                    truthFlag = false;
                }
                else if (instruction.opcode == OpCodes.Ldc_I4_0 && truthFlag && (truthOccurrence == 1 || truthOccurrence == 3))
                {
                    instruction.opcode = OpCodes.Ldc_I4_1;
                }

                yield return instruction;
            }
        }
    }
}
