// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class SandBoxBattleMissionSpawnHandler : SandBoxMissionSpawnHandler
    {
        public override void AfterStart()
        {
            if (_missionAgentSpawnLogic == null || _mapEvent == null)
            {
                return;
            }
            int defenderCount = _mapEvent.GetNumberOfInvolvedMen(BattleSideEnum.Defender);
            int attackerCount = _mapEvent.GetNumberOfInvolvedMen(BattleSideEnum.Attacker);
            MissionSpawnSettings spawnSettings = new MissionSpawnSettings(10f, 0, 0);
            _missionAgentSpawnLogic.SetSpawnHorses(BattleSideEnum.Defender, !_mapEvent.IsSiegeAssault);
            _missionAgentSpawnLogic.SetSpawnHorses(BattleSideEnum.Attacker, !_mapEvent.IsSiegeAssault);
            _missionAgentSpawnLogic.InitWithSinglePhase(defenderCount, attackerCount, defenderCount, attackerCount, true, true, ref spawnSettings);
            // This stub spawns every unwounded troop of both sides itself, all at once; in the
            // game the spawn logic set up above spawns the troops in waves, up to the battle size.
            foreach (MapEventSide side in new[] { _mapEvent.AttackerSide, _mapEvent.DefenderSide })
            {
                Team team = Mission.Teams.FirstOrDefault(t => t.Side == side.MissionSide);
                foreach (TroopRosterElement troop in side.Parties.SelectMany(p => p.Party.MemberRoster.GetTroopRoster()))
                {
                    for (int i = 0; i < troop.Number - troop.WoundedNumber; i++)
                    {
                        Mission.SpawnAgent(new AgentBuildData(troop.Character).Team(team).Controller(troop.Character == CharacterObject.PlayerCharacter));
                    }
                }
            }
        }
    }
}
