/*
 * Adapts battles for naval missions through Harmony patches that act only when the mission
 * IsNavalBattle, except the scene patch, which checks ROTSettings.NavalCombat. They end deployment
 * early while agents are teleporting, spawn agents without horses unless the main hero is flying a
 * dragon, and remove order-of-battle and boundary views. They also swap the scene for maps
 * carrying index 239 and cap how many waves one side may field over the other before spawning
 * starts.
 */
using HarmonyLib;
using ROT.Misc;
using ROT.MissionBehaviors;
using SandBox.Missions.MissionLogics;
using SandBox.View.Missions;
using System;
using System.Collections.Generic;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.GauntletUI.Mission;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.MissionViews.Singleplayer;

namespace ROT.HarmonyPatches.Core
{
    class NavalCombatPatches
    {

        [HarmonyPatch(typeof(DeploymentMissionController), "SetupTeams")]
        internal class Patch_DeploymentMissionController_SetupTeams

        {

            [HarmonyPostfix]

            public static void Postfix(ref DeploymentMissionController __instance)

            {

                // Runs after teams are set; in naval battles that are teleporting agents,
                // deployment is finished at once.
                if (!__instance.Mission.IsNavalBattle())

                    return;
                else

                    if (__instance.Mission.IsTeleportingAgents)
                    __instance.FinishDeployment();

            }

        }

        [HarmonyPatch(typeof(Mission), "SpawnAgent")]
        internal class Patch_Mission_SpawnAgent
        {
            [HarmonyPrefix]
            public static void Prefix (ref AgentBuildData agentBuildData, bool spawnFromAgentVisuals)
            {
                if(!Mission.Current.IsNavalBattle())
                {
                    return;
                }
                else
                {
                    // Only the main hero with a dragon equipped and flight enabled keeps the
                    // original build data; every other naval agent loses horses.
                    if(agentBuildData.AgentCharacter.StringId == Hero.MainHero.StringId && SubModule.DragonBehavior.DragonEquipped(Hero.MainHero))
                    {
                        if (SubModule.DragonBehavior.FlightEnabled)
                        {
                            return;
                        }
                    }

                    // agentBuildData is passed by ref, so the reassigned value is what SpawnAgent
                    // receives.
                    agentBuildData = agentBuildData.NoHorses(true);
                }
            }
        }

        [HarmonyPatch(typeof(SandBoxMissionViews), "OpenBattleMission")]
        internal class Patch_CustomBattleViews_OpenCustomBattleMission
        {

            [HarmonyPostfix]

            public static void Postfix(Mission mission, ref MissionView[] __result)

            {

                if (!mission.IsNavalBattle())

                    return;



                List<MissionView> list = new List<MissionView>();

                foreach (MissionView missionView in __result)

                {

                    // Drops the order-of-battle handler, the boundary-crossing, boundary-marker
                    // and boundary-wall views, and ROTPoppyMissionView; every other view is kept
                    // in its original order.
                    if (!(missionView is MissionOrderOfBattleUIHandler) && !(missionView is MissionBoundaryCrossingView) && !(missionView is MissionGauntletBoundaryCrossingView) && !(missionView is MissionDeploymentBoundaryMarker) && !(missionView is MissionBoundaryWallView)  && !(missionView is ROTPoppyMissionView)) 

                        list.Add(missionView);

                }

                // Reassigning __result replaces the array that OpenBattleMission returns.
                __result = list.ToArray();

            }

        }

        [HarmonyPatch(typeof(SingleplayerBattleSceneData), "SceneID", MethodType.Getter)]
        internal class Patch_SceneData
        {
            [HarmonyPostfix]
            public static void Postfix(SingleplayerBattleSceneData __instance, ref string __result)
            {
                // Any scene whose map indices include 239 gets the sea battle scene when naval
                // combat is enabled, whatever scene was chosen before.
                if(ROTSettings.NavalCombat && __instance.MapIndices.Contains(239))
                {
                    __result = "scn_generic_seabattle";
                }
            }
        }

        [HarmonyPatch(typeof(SandBoxBattleMissionSpawnHandler), "AfterStart")]
        internal class PatchGetRealBattleSize
        {
            [HarmonyPrefix]
            public static bool Prefix(ref MissionAgentSpawnLogic ____missionAgentSpawnLogic, ref MapEvent ____mapEvent)
            {
                if (!____missionAgentSpawnLogic.Mission.IsNavalBattle())
                {
                    return true;
                }

	            // Troops per wave used for the wave counts below.
	            int waveSize = 123;

                int attackerCount = ____mapEvent.GetNumberOfInvolvedMen(BattleSideEnum.Attacker);
                int defenderCount = ____mapEvent.GetNumberOfInvolvedMen(BattleSideEnum.Defender);

                // Ceiling division: 300 men gives 300 / 123 = 2 plus 1 for the remainder, so 3
                // waves; 100 men gives 1 wave.
                int attackerWaves = ((attackerCount % waveSize != 0) ? 1 : 0) + (attackerCount / waveSize);

                int defenderWaves = ((defenderCount % waveSize != 0) ? 1 : 0) + (defenderCount / waveSize);

                int difference = System.Math.Abs(attackerWaves - defenderWaves);
                // A gap of one wave or less leaves vanilla AfterStart to run unchanged.
                if (difference <= 1)
                {
                    return true;
                }
                
                if (attackerWaves > defenderWaves)
                {

                    // Example: 3 attacker waves against 1 becomes 2, so attackers are capped at
                    // min(300, 2 * 123) = 246 men.
                    attackerWaves = defenderWaves + 1;

                }

                else

                {

                    defenderWaves = attackerWaves + 1;

                }

                attackerCount = System.Math.Min(attackerCount, attackerWaves * waveSize);

                defenderCount = System.Math.Min(defenderCount, defenderWaves * waveSize);

                // Horses are enabled for both sides except in siege assaults, matching the map
                // event.
                ____missionAgentSpawnLogic.SetSpawnHorses(BattleSideEnum.Attacker, !____mapEvent.IsSiegeAssault);

                ____missionAgentSpawnLogic.SetSpawnHorses(BattleSideEnum.Defender, !____mapEvent.IsSiegeAssault);

                // The wave settings come from a static method on SandBoxMissionSpawnHandler called
                // through reflection, so no instance is passed.
                MissionSpawnSettings missionSpawnSettings = (MissionSpawnSettings)AccessTools.Method(typeof(SandBoxMissionSpawnHandler), "CreateSandBoxBattleWaveSpawnSettings", null, null).Invoke(null, BindingFlags.Static, null, new object[0], null);

                // The capped counts are passed defender first, then attacker, and both pairs are
                // repeated.
                ____missionAgentSpawnLogic.InitWithSinglePhase(defenderCount, attackerCount, defenderCount, attackerCount, true, true, ref missionSpawnSettings);
                // Returning false skips vanilla AfterStart, since spawning is already set up here.
                return false;
            }
        }
    }
}
