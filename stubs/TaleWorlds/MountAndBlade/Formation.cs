// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class Formation
    {
        private readonly List<Agent> _units = new List<Agent>();

        public Formation(Team team, FormationClass formationClass)
        {
            Team = team;
            PhysicalClass = formationClass;
            QuerySystem = new FormationQuerySystem(this);
        }

        public Team Team { get; }

        public FormationClass PhysicalClass { get; }

        public FormationQuerySystem QuerySystem { get; }

        public Agent Captain { get; set; }

        public int CountOfUnits => _units.Count;

        public BehaviorComponent ActiveBehavior { get; private set; }

        internal void SetBehavior(BehaviorComponent behavior)
        {
            ActiveBehavior = behavior;
            behavior.OnBehaviorActivated();
        }

        public IReadOnlyList<Agent> Units => _units;

        public void AddUnit(Agent unit)
        {
            if (unit != null && !_units.Contains(unit))
            {
                unit.Formation?.RemoveUnit(unit);
                _units.Add(unit);
                unit.Formation = this;
            }
        }

        public void RemoveUnit(Agent unit)
        {
            if (_units.Remove(unit) && unit.Formation == this)
            {
                unit.Formation = null;
            }
        }
    }
}
