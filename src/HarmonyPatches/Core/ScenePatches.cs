/*
 * Controls where the player appears in ROTSettlements.TheTwins and opens a special town-center
 * mission for a quest phase. A prefix on TownEncounter's mission opener picks the main-gate spawn
 * tag when the player enters the center. When the player comes from the prison, lord's hall or
 * arena, it also stores a fixed position in _spawnOverride. A postfix on
 * MissionAgentHandler.SpawnPlayer uses that stored position once, teleporting the main agent there
 * and then resetting it. A prefix on CheckAndOpenNextLocation swaps the normal flow for a custom
 * mission while the quest's TriggerPhaseTwo flag is set.
 */
using HarmonyLib;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CharacterCreationContent;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.Source.Missions;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.MissionViews.Singleplayer;
using TaleWorlds.TwoDimension;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.GameMenus;
using ROT.Misc;
using SandBox.Missions.MissionLogics;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.Source.Missions.Handlers;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem.Settlements;
using ROT.MissionBehaviors;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    class ScenePatches
    {
        /// <summary>
        /// Shared state between the two spawn patches: all-zero coordinates mean no teleport is
        /// pending. The prefix must set it before SpawnPlayer runs for the teleport to happen.
        /// </summary>
        static Vec3 _spawnOverride = new Vec3(0, 0, 0, -1f);

        [HarmonyPrefix]
        [HarmonyPatch(typeof(TownEncounter), "CreateAndOpenMissionController")]
        static void CreateAndOpenMissionController(Location nextLocation, Location previousLocation, CharacterObject talkToChar, ref string playerSpecialSpawnTag)
        {
            // Every other settlement keeps the spawn tag it was given.
            if (Settlement.CurrentSettlement == ROTSettlements.TheTwins)
            {
                if (nextLocation == LocationComplex.Current.GetLocationWithId("center"))
                {
                    if (previousLocation == null)
                    {
                        playerSpecialSpawnTag = "sp_outside_near_town_main_gate";
                    }
                    else if (previousLocation == LocationComplex.Current.GetLocationWithId("prison") || previousLocation == LocationComplex.Current.GetLocationWithId("lordshall") || previousLocation == LocationComplex.Current.GetLocationWithId("arena"))
                    {
                        playerSpecialSpawnTag = "sp_outside_near_town_main_gate";
                        // The player first spawns at the gate tag and is then moved to this
                        // position by the SpawnPlayer postfix.
                        _spawnOverride = new Vec3(745, 700f, 25f, -1);
                    }
                }
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(MissionAgentHandler), "SpawnPlayer")]
        static void SpawnPlayer(MissionAgentHandler __instance, bool civilianEquipment = false, bool noHorses = false, bool noWeapon = false, bool wieldInitialWeapons = false, bool isStealth = false, string spawnTag = "")
        {
            // All three coordinates must be non-zero, so a stored position with any zero
            // coordinate is never applied.
            if (_spawnOverride.X != 0 && _spawnOverride.Y != 0 && _spawnOverride.Z != 0)
            {
                Agent.Main.TeleportToPosition(_spawnOverride);
                // Cleared after one use so later spawns are not teleported again.
                _spawnOverride = new Vec3(0, 0, 0, -1f);
            }
        }


        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerTownVisitCampaignBehavior), "CheckAndOpenNextLocation")]
        static bool CheckAndOpenNextLocation(ref bool __result, MenuCallbackArgs args)
        {
            // The quest flag, this settlement and an active MapState must all hold; otherwise the
            // original method runs unchanged.
            if (Events.RedWeddingEvent.RedWeddingQuest.TriggerPhaseTwo && Settlement.CurrentSettlement == ROTSettlements.TheTwins && GameStateManager.Current.ActiveState is MapState)
            {
                var town_center = LocationComplex.Current.GetLocationWithId("center");
                // The wall level picks both the scene variant and the civilian upgrade tag used
                // below.
                int wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                string sceneName = town_center.GetSceneName(wallLevel);
                string civilianUpgradeLevelTag = Campaign.Current.Models.LocationModel.GetCivilianUpgradeLevelTag(wallLevel);

                // The behavior list includes ROTRedWeddingController with argument 2, and a
                // MissionAgentHandler that spawns at the "red_wedding_temp_spawn" tag.
                MissionState.OpenNew("TownCenter", SandBoxMissions.CreateSandBoxMissionInitializerRecord(sceneName, civilianUpgradeLevelTag, false, TaleWorlds.Engine.DecalAtlasGroup.Town), (Mission mission) => new MissionBehavior[]
                {
                    new MissionOptionsComponent(),
                    new CampaignMissionComponent(),
                    new MissionBasicTeamLogic(),
                    new MissionSettlementPrepareLogic(),
                    new ROTRedWeddingController(2),
                    new MissionAgentLookHandler(),
                    new SandBoxMissionHandler(),
                    new BasicLeaveMissionLogic(),
                    new LeaveMissionLogic(),
                    new BattleAgentLogic(),
                    new MountAgentLogic(),
                    new AgentHumanAILogic(),
                    new MissionAgentHandler(town_center, null, "red_wedding_temp_spawn"),
                    new HeroSkillHandler(),
                    new MissionFightHandler(),
                    new MissionFacialAnimationHandler(),
                    new MissionHardBorderPlacer(),
                    new MissionBoundaryPlacer(),
                    new MissionBoundaryCrossingHandler(),
                    new VisualTrackerMissionBehavior(),
                    new EquipmentControllerLeaveLogic(),
                    new LocationItemSpawnHandler(),
                    new BattleSurgeonLogic()
                }, true, true);
                // Cleared right after opening so the custom mission opens once per trigger.
                Events.RedWeddingEvent.RedWeddingQuest.TriggerPhaseTwo = false;
                // Reports success and returns false so the original CheckAndOpenNextLocation is
                // skipped.
                __result = true;
                return false;
            }
            return true;
        }
    }
}
