// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using SandBox.Missions.MissionLogics.Arena;
using System.Collections.Generic;
using SandBox.Missions.MissionLogics;
using SandBox.Missions.MissionLogics.Towns;
using SandBox.View.Missions;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.Source.Missions;

namespace SandBox
{
    public class CampaignMissionManager : ICampaignMissionManager
    {
        /// <summary>
        /// In this stub townUpgradeLevel is ignored, here and in OpenIndoorMission. The game loads
        /// the settlement scene at that upgrade level.
        /// </summary>
        public Mission OpenTownCenterMission(string scene, Location location, CharacterObject talkToChar, int townUpgradeLevel, string playerSpawnTag)
        {
            Mission mission = MissionState.OpenNew("TownCenter", SandBoxMissions.CreateSandBoxMissionInitializerRecord(scene, "", false, DecalAtlasGroup.Town), m =>
            {
                List<MissionBehavior> behaviors = SettlementBehaviors(location, playerSpawnTag);
                behaviors.Add(new MissionNameMarkerView());
                return behaviors;
            });
            TalkTo(talkToChar);
            return mission;
        }

        // A mission opened to meet someone starts with the player talking to that character.
        private static void TalkTo(CharacterObject talkToChar)
        {
            if (talkToChar != null)
            {
                CampaignMapConversation.OpenConversation(new ConversationCharacterData(CharacterObject.PlayerCharacter, PartyBase.MainParty), new ConversationCharacterData(talkToChar));
            }
        }

        // The player's map battle: its teams, spawn logic, deployment, a caravan's handler and the
        // battle views.
        public Mission OpenBattleMission(string scene)
        {
            MapEvent mapEvent = MapEvent.PlayerMapEvent;
            return MissionState.OpenNew("Battle", SandBoxMissions.CreateSandBoxMissionInitializerRecord(scene), mission =>
            {
                mission.IsFieldBattle = mapEvent.IsFieldBattle;
                mission.IsSiegeBattle = mapEvent.IsSiegeAssault;
                // The battle opens in its deployment phase.
                mission.SetMissionMode(MissionMode.Deployment, true);
                mission.PlayerTeam = mission.AddTeam(mapEvent.PlayerSide);
                mission.PlayerEnemyTeam = mission.AddTeam(mapEvent.PlayerSide == BattleSideEnum.Attacker ? BattleSideEnum.Defender : BattleSideEnum.Attacker);
                mission.PlayerTeam.IsPlayerSergeant = mapEvent.IsPlayerSergeant();
                var behaviors = new List<MissionBehavior> { new CampaignMissionComponent(), new MissionBasicTeamLogic(), new BattleAgentLogic(), new MissionAgentSpawnLogic(), new SandBoxBattleMissionSpawnHandler(), new DeploymentMissionController() };
                MobileParty enemy = PlayerEncounter.EncounteredParty?.MobileParty;
                if (enemy != null && enemy.IsCaravan)
                {
                    behaviors.Add(new CaravanBattleMissionHandler(enemy.MemberRoster.TotalManCount, false, true));
                }
                behaviors.AddRange(SandBoxMissionViews.OpenBattleMission(mission));
                return behaviors;
            });
        }

        public Mission OpenIndoorMission(string scene, int townUpgradeLevel, Location location, CharacterObject talkToChar)
        {
            Mission mission = MissionState.OpenNew("Indoor", SandBoxMissions.CreateSandBoxMissionInitializerRecord(scene, "", true, DecalAtlasGroup.Town), m => SettlementBehaviors(location, null));
            TalkTo(talkToChar);
            return mission;
        }

        public Mission OpenPrisonBreakMission(string scene, Location location, CharacterObject prisonerCharacter, CharacterObject companionCharacter)
        {
            return MissionState.OpenNew("PrisonBreak", SandBoxMissions.CreateSandBoxMissionInitializerRecord(scene, "", true, DecalAtlasGroup.Town), mission =>
            {
                List<MissionBehavior> behaviors = SettlementBehaviors(location, null);
                behaviors.Add(new PrisonBreakMissionController(prisonerCharacter, companionCharacter));
                return behaviors;
            });
        }

        public Mission OpenArenaDuelMission(string scene, Location location, CharacterObject duelCharacter, bool requireCivilianEquipment, bool spawnBothSidesWithHorse, Action<CharacterObject> onDuelEndAction, float customAgentHealth)
        {
            return MissionState.OpenNew("ArenaDuelMission", SandBoxMissions.CreateSandBoxMissionInitializerRecord(scene, "", false, DecalAtlasGroup.Town), mission =>
            {
                List<MissionBehavior> behaviors = SettlementBehaviors(location, null);
                behaviors.Add(new ArenaDuelMissionController(duelCharacter, onDuelEndAction, customAgentHealth));
                return behaviors;
            });
        }

        private static List<MissionBehavior> SettlementBehaviors(Location location, string playerSpawnTag)
        {
            return new List<MissionBehavior>
            {
                new CampaignMissionComponent(location),
                new MissionBasicTeamLogic(),
                new BasicLeaveMissionLogic(),
                new LeaveMissionLogic(),
                new MissionAgentHandler(location, playerSpawnTag),
                new MissionFightHandler(),
                new MissionSettlementPrepareView()
            };
        }
    }
}
