// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class Team
    {
        private readonly List<Team> _enemies = new List<Team>();
        private readonly List<Formation> _formations = new List<Formation>();

        public Team(Mission mission, BattleSideEnum side)
        {
            Mission = mission;
            Side = side;
            foreach (FormationClass formationClass in Enum.GetValues(typeof(FormationClass)))
            {
                _formations.Add(new Formation(this, formationClass));
            }
        }

        public Mission Mission { get; }

        public BattleSideEnum Side { get; }

        public List<Agent> ActiveAgents { get; } = new List<Agent>();

        public Agent GeneralAgent { get; set; }

        public bool IsPlayerSergeant { get; set; }

        public OrderController PlayerOrderController => _playerOrderController = _playerOrderController ?? new OrderController(Mission, this, Mission.MainAgent);

        private OrderController _playerOrderController;

        public bool IsPlayerGeneral { get; set; }

        public bool IsAIControlled { get; private set; }

        public IEnumerable<Formation> FormationsIncludingEmpty => _formations;

        public Formation GetFormation(FormationClass formationClass)
        {
            return _formations.Find(f => f.PhysicalClass == formationClass);
        }

        public void DelegateCommandToAI()
        {
            IsAIControlled = true;
        }

        public void SetIsEnemyOf(Team otherTeam, bool isEnemyOf)
        {
            if (otherTeam == null || otherTeam == this)
            {
                return;
            }
            _enemies.Remove(otherTeam);
            otherTeam._enemies.Remove(this);
            if (isEnemyOf)
            {
                _enemies.Add(otherTeam);
                otherTeam._enemies.Add(this);
            }
        }

        public bool IsEnemyOf(Team otherTeam)
        {
            return otherTeam != null && (_enemies.Contains(otherTeam) || (otherTeam != this && otherTeam.Side != Side && Side != BattleSideEnum.None && otherTeam.Side != BattleSideEnum.None));
        }

        internal void AddAgent(Agent agent)
        {
            if (!ActiveAgents.Contains(agent))
            {
                ActiveAgents.Add(agent);
            }
        }

        internal void RemoveAgent(Agent agent)
        {
            ActiveAgents.Remove(agent);
            foreach (Formation formation in _formations)
            {
                formation.RemoveUnit(agent);
            }
        }
    }
}
