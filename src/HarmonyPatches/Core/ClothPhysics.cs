/*
 * After a settlement mission sets its owner banner, turns on cloth simulation if the scene
 * contains any entity tagged bd_banner_b.
 */
using System.Linq;
using HarmonyLib;
using SandBox.View.Missions;
using TaleWorlds.Engine;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class ClothPhysics
{
	[HarmonyPostfix]
	[HarmonyPatch(typeof(MissionSettlementPrepareView), "SetOwnerBanner")]
	private static void patch1(MissionSettlementPrepareView __instance)
	{
		if (__instance.Mission.Scene.FindEntitiesWithTag("bd_banner_b").Count() > 0)
		{
			__instance.Mission.Scene.SetClothSimulationState(true);
		}
	}
}
