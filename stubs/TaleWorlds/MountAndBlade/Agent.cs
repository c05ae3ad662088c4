// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class Agent
    {
        private readonly List<AgentComponent> _components = new List<AgentComponent>();
        private static Dictionary<string, (float Duration, string Next)> _actionTimes;
        private readonly Dictionary<int, (ActionIndexCache Action, float StartTime)> _currentActions = new Dictionary<int, (ActionIndexCache, float)>();
        private AgentFlag _agentFlags = AgentFlag.CanAttack | AgentFlag.CanDefend | AgentFlag.CanGetAlarmed | AgentFlag.CanRetreat;
        private Agent _lookAgent;
        private Agent _targetAgent;

        public Agent(Mission mission, int index, BasicCharacterObject character)
        {
            Mission = mission;
            Index = index;
            Character = character;
            State = AgentState.Active;
            Health = 100f;
            HealthLimit = 100f;
            BaseHealthLimit = 100f;
            AgentScale = 1f;
            IsHuman = true;
            AgentVisuals = new MBAgentVisuals(mission?.Scene);
            Equipment = new MissionEquipment();
        }

        public enum UsageDirection
        {
            None = -1,
            AttackUp,
            AttackDown,
            AttackLeft,
            AttackRight,
            DefendUp,
            DefendDown,
            DefendLeft,
            DefendRight,
            DefendAny,
            AttackAny
        }

        [Flags]
        public enum AIStateFlag : uint
        {
            None = 0,
            Cautious = 1,
            Alarmed = 2,
            Paused = 4,
            UseObjectMoving = 8,
            UseObjectUsing = 16,
            UseObjectWaiting = 32,
            Guard = 64,
            ColumnwiseFollow = 128
        }

        public enum WatchState
        {
            Patrolling,
            Cautious,
            Alarmed
        }

        public static Agent Main => Mission.Current?.MainAgent;

        public Action OnAgentMountedStateChanged;

        public Mission Mission { get; }

        public int Index { get; }

        public BasicCharacterObject Character { get; }

        public AgentState State { get; private set; }

        public Team Team { get; private set; }

        public Formation Formation { get; set; }

        public Agent MountAgent { get; private set; }

        public Agent RiderAgent { get; private set; }

        public MBAgentVisuals AgentVisuals { get; }

        public MissionEquipment Equipment { get; }

        public AgentDrivenProperties AgentDrivenProperties { get; } = new AgentDrivenProperties();

        public Monster Monster { get; set; }

        public Equipment SpawnEquipment { get; set; }

        public float Health { get; set; }

        public float HealthLimit { get; set; }

        public float BaseHealthLimit { get; set; }

        public float Defensiveness { get; set; }

        public float AgentScale { get; set; }

        public bool IsHuman { get; set; }

        public bool IsMount => !IsHuman;

        public bool HasMount => MountAgent != null;

        public bool IsPlayerControlled => Mission != null && Mission.MainAgent == this;

        public bool IsAIControlled => !IsPlayerControlled;

        public bool IsRunningAway { get; set; }

        public bool IsAIPaused { get; private set; }

        public bool IsCrouched { get; private set; }

        public bool IsFadingOut { get; private set; }

        public FiringOrder.RangedWeaponUsageOrderEnum FiringOrder { get; private set; }

        public WatchState CurrentWatchState { get; set; }

        public AIStateFlag AIStateFlags { get; set; }

        public Vec3 Position
        {
            get => Frame.origin;
            set
            {
                MatrixFrame frame = Frame;
                frame.origin = value;
                AgentVisuals.SetFrame(ref frame);
            }
        }

        public MatrixFrame Frame => AgentVisuals.GetFrame();

        public Vec3 LookDirection { get; set; } = new Vec3(0f, 1f, 0f);

        public Vec3 Velocity { get; set; }

        public Vec2 MovementVelocity { get; set; }

        public MissionWeapon WieldedWeapon { get; set; }

        public bool IsActive()
        {
            return State == AgentState.Active;
        }

        public bool IsEnemyOf(Agent otherAgent)
        {
            return Team != null && otherAgent?.Team != null && Team.IsEnemyOf(otherAgent.Team);
        }

        /// <summary>
        /// Always false in this stub, whatever the agent wields or carries, and checkAmmo is
        /// ignored; the game's Agent looks at its equipment to answer.
        /// </summary>
        public bool HasRangedWeapon(bool checkHasAmmo = false)
        {
            return false;
        }

        public float GetEyeGlobalHeight()
        {
            return IsHuman ? 1.6f * AgentScale : 1.8f * AgentScale;
        }

        public void SetTeam(Team team, bool isPlayerSide)
        {
            Team?.RemoveAgent(this);
            Team = team;
            team?.AddAgent(this);
        }

        private void SetMountAgent(Agent mountAgent)
        {
            if (MountAgent != null)
            {
                MountAgent.RiderAgent = null;
            }
            MountAgent = mountAgent;
            if (mountAgent != null)
            {
                mountAgent.RiderAgent = this;
            }
        }

        public void Mount(Agent mountAgent)
        {
            SetMountAgent(mountAgent);
            OnAgentMountedStateChanged?.Invoke();
        }

        public void UpdateAgentStats()
        {
            MissionGameModels.Current?.AgentStatCalculateModel.UpdateAgentStats(this, AgentDrivenProperties);
        }

        public AgentFlag GetAgentFlags()
        {
            return _agentFlags;
        }

        public void SetAgentFlags(AgentFlag agentFlags)
        {
            _agentFlags = agentFlags;
        }

        public void SetCrouchMode(bool isCrouched)
        {
            IsCrouched = isCrouched;
        }

        public void SetIsAIPaused(bool isPaused)
        {
            IsAIPaused = isPaused;
        }

        public void SetFiringOrder(FiringOrder.RangedWeaponUsageOrderEnum order)
        {
            FiringOrder = order;
        }

        public Agent GetTargetAgent()
        {
            return _targetAgent;
        }

        public void SetTargetAgent(Agent agent)
        {
            _targetAgent = agent;
        }

        public void SetLookAgent(Agent agent)
        {
            _lookAgent = agent;
        }

        public void ResetLookAgent()
        {
            _lookAgent = null;
        }

        public void TeleportToPosition(Vec3 position)
        {
            Position = position;
            if (MountAgent != null)
            {
                MountAgent.Position = position;
            }
        }

        // The agent (and its mount) turns to face a direction on the ground and looks that way, as the host's movement turns it.
        public void SetMovementDirection(in Vec2 direction)
        {
            Vec3 forward = new Vec3(direction.x, direction.y, 0f);
            MatrixFrame frame = Frame;
            frame.rotation = Mat3.CreateMat3WithForward(ref forward);
            SetFrame(frame);
            LookDirection = frame.rotation.f;
            MountAgent?.SetMovementDirection(in direction);
        }

        // An action ends after its time (the modules' ModuleData/actions.xml) and the channel goes
        // on to the action that follows it, or to none; an action with no time keeps playing.
        public ActionIndexCache GetCurrentAction(int channelNo)
        {
            if (!_currentActions.TryGetValue(channelNo, out var current))
            {
                return ActionIndexCache.Create("act_none");
            }
            // Action lengths and follow-up actions come from the modules' actions.xml files and
            // are read once, then shared by every agent; the game takes an agent's current action
            // from its animation system rather than from these files.
            _actionTimes = _actionTimes ?? Scene.ModuleFiles("ModuleData", "actions.xml").SelectMany(file => XDocument.Load(file).Root.Elements("action"))
                .ToDictionary(a => (string)a.Attribute("id"), a => ((float)a.Attribute("duration"), (string)a.Attribute("next") ?? "act_none"));
            while (_actionTimes.TryGetValue(current.Action.Name, out var time) && Mission.CurrentTime >= current.StartTime + time.Duration)
            {
                current = (ActionIndexCache.Create(time.Next), current.StartTime + time.Duration);
            }
            _currentActions[channelNo] = current;
            return current.Action;
        }

        /// <summary>
        /// Only the channel and the action are used, and the start time is taken from the mission
        /// clock; priority, blending, speed and the other arguments are ignored and the call always
        /// returns true, whereas the game's version can refuse a change on priority and return
        /// false.
        /// </summary>
        public bool SetActionChannel(int channelNo, ActionIndexCache actionIndexCache, bool ignorePriority = false, ulong additionalFlags = 0UL, float blendWithNextActionFactor = 0f, float actionSpeed = 1f, float blendInPeriod = -0.2f, float blendOutPeriodToNoAnim = 0.4f, float startProgress = 0f, bool useLinearSmoothing = false, float blendOutPeriod = -0.2f, int actionShift = 0, bool forceFaceMorphRestart = true)
        {
            _currentActions[channelNo] = (actionIndexCache, Mission?.CurrentTime ?? 0f);
            return true;
        }

        public void AddComponent(AgentComponent agentComponent)
        {
            if (agentComponent != null && !_components.Contains(agentComponent))
            {
                _components.Add(agentComponent);
            }
        }

        public T GetComponent<T>() where T : AgentComponent
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public void RegisterBlow(Blow blow, ref AttackCollisionData collisionData)
        {
            if (!IsActive())
            {
                return;
            }
            Agent attacker = Mission?.FindAgentWithIndex(blow.OwnerId);
            MissionWeapon attackerWeapon = attacker?.WieldedWeapon ?? MissionWeapon.Invalid;
            Health -= blow.InflictedDamage;
            foreach (AgentComponent component in _components.ToList())
            {
                component.OnHit(attacker, blow.InflictedDamage, in attackerWeapon);
            }
            Mission?.OnAgentHit(this, attacker, in attackerWeapon, in blow, in collisionData);
            if (Health <= 0f)
            {
                Health = 0f;
                Mission?.KillAgent(this, attacker, AgentState.Killed, new KillingBlow(blow));
            }
            Mission?.AlarmAgents(this, attacker);
        }

        // The blow kills the agent whatever its damage.
        public void Die(Blow b)
        {
            if (!IsActive())
            {
                return;
            }
            Health = 0f;
            Mission?.KillAgent(this, Mission.FindAgentWithIndex(b.OwnerId), AgentState.Killed, new KillingBlow(b));
        }

        public void MakeDead(bool isKilled, ActionIndexValueCache actionIndex)
        {
            if (!IsActive())
            {
                return;
            }
            Health = 0f;
            if (Mission != null)
            {
                Mission.KillAgent(this, null, isKilled ? AgentState.Killed : AgentState.Unconscious, default(KillingBlow));
            }
            else
            {
                State = isKilled ? AgentState.Killed : AgentState.Unconscious;
            }
        }

        public void FadeOut(bool hideInstantly, bool hideMount)
        {
            IsFadingOut = true;
            if (hideMount && MountAgent != null)
            {
                MountAgent.FadeOut(hideInstantly, false);
            }
            Mission?.KillAgent(this, null, AgentState.None, default(KillingBlow));
        }

        // In battle, an agent with no living target takes the nearest enemy to fight.
        internal void TickAsAI(float dt)
        {
            if (Mission.Mode == MissionMode.Battle && _targetAgent?.IsActive() != true)
            {
                SetTargetAgent(Mission.Agents.Where(IsEnemyOf).OrderBy(a => a.Position.Distance(Position)).FirstOrDefault());
            }
            foreach (AgentComponent component in _components.ToList())
            {
                component.OnTickAsAI(dt);
            }
        }

        internal void SetState(AgentState state)
        {
            State = state;
        }

        internal void SetFrame(MatrixFrame frame)
        {
            AgentVisuals.SetFrame(ref frame);
        }
    }
}
