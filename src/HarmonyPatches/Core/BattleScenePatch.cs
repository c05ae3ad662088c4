/*
 * After the campaign initializes its scenes, loads more singleplayer battle scene definitions from
 * sp_battle_scenes.xml inside the ROT-Content module.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ModuleManager;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch(typeof(Campaign), "InitializeScenes")]
public class BattleScenePatch
{
	[HarmonyPostfix]
	private static void Postfix(Campaign __instance)
	{
		GameSceneDataManager.Instance.LoadSPBattleScenes(ModuleHelper.GetModuleFullPath("ROT-Content") + "ModuleData/sp_battle_scenes.xml");
	}
}
