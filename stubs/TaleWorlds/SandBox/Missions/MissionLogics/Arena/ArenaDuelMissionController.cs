// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics.Arena
{
    // The duel: the player and the opponent face each other; whoever is left standing wins.
    public class ArenaDuelMissionController : MissionLogic
    {
        private readonly CharacterObject _duelCharacter;
        private readonly Action<CharacterObject> _onDuelEndAction;
        private readonly float _customAgentHealth;
        private Agent _playerAgent;
        private Agent _duelAgent;
        private bool _duelEnded;

        public ArenaDuelMissionController(CharacterObject duelCharacter, Action<CharacterObject> onDuelEndAction, float customAgentHealth)
        {
            _duelCharacter = duelCharacter;
            _onDuelEndAction = onDuelEndAction;
            _customAgentHealth = customAgentHealth;
        }

        public override void AfterStart()
        {
            Team playerTeam = Mission.AddTeam(BattleSideEnum.Attacker);
            Team opponentTeam = Mission.AddTeam(BattleSideEnum.Defender);
            Mission.PlayerTeam = playerTeam;
            Mission.PlayerEnemyTeam = opponentTeam;
            // In this stub both fighters stand at fixed points five units apart, while the game
            // spawns them at the arena scene's own spawn points.
            _playerAgent = Mission.SpawnAgent(new AgentBuildData(CharacterObject.PlayerCharacter).Team(playerTeam).Controller(true).InitialPosition(new Vec3(0f, 0f, 0f)));
            _duelAgent = Mission.SpawnAgent(new AgentBuildData(_duelCharacter).Team(opponentTeam).InitialPosition(new Vec3(5f, 0f, 0f)));
            if (_customAgentHealth > 0f)
            {
                _playerAgent.Health = _customAgentHealth;
                _duelAgent.Health = _customAgentHealth;
            }
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            if (_duelEnded || (affectedAgent != _playerAgent && affectedAgent != _duelAgent))
            {
                return;
            }
            _duelEnded = true;
            _onDuelEndAction?.Invoke(affectedAgent == _playerAgent ? _duelCharacter : CharacterObject.PlayerCharacter);
            Mission.EndMission();
        }
    }
}
