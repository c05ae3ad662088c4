// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class MissionFightHandler : MissionLogic
    {
        private List<Agent> _playerSideAgents = new List<Agent>();
        private List<Agent> _opponentSideAgents = new List<Agent>();
        private OnFightEndDelegate _onFightEnd;

        public delegate void OnFightEndDelegate(bool isPlayerSideWon);

        public bool IsThereActiveFight { get; private set; }

        /// <summary>
        /// In this stub dropWeapons and isItemUseDisabled are ignored, while the game applies them
        /// to the fighting agents.
        /// </summary>
        public void StartCustomFight(List<Agent> playerSideAgents, List<Agent> opponentSideAgents, bool dropWeapons, bool isItemUseDisabled, OnFightEndDelegate onFightEndDelegate)
        {
            _playerSideAgents = playerSideAgents.ToList();
            _opponentSideAgents = opponentSideAgents.ToList();
            _onFightEnd = onFightEndDelegate;
            IsThereActiveFight = true;
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, TaleWorlds.Core.AgentState agentState, KillingBlow blow)
        {
            if (!IsThereActiveFight)
            {
                return;
            }
            _playerSideAgents.Remove(affectedAgent);
            _opponentSideAgents.Remove(affectedAgent);
            if (_playerSideAgents.Count == 0 || affectedAgent == Mission.MainAgent)
            {
                EndFight(false);
            }
            else if (_opponentSideAgents.Count == 0)
            {
                EndFight(true);
            }
        }

        public void EndFight(bool isPlayerSideWon)
        {
            IsThereActiveFight = false;
            OnFightEndDelegate onFightEnd = _onFightEnd;
            _onFightEnd = null;
            onFightEnd?.Invoke(isPlayerSideWon);
        }
    }
}
