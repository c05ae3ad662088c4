// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.MountAndBlade
{
    public class Mission
    {
        private readonly MissionInitializerRecord _initializerRecord;
        private int _nextAgentIndex;

        public Mission(MissionInitializerRecord rec, MissionState missionState)
        {
            _initializerRecord = rec;
            MissionState = missionState;
            Scene = new Scene(rec.SceneName);
            CurrentState = State.NewlyCreated;
        }

        public enum State
        {
            NewlyCreated,
            Initializing,
            Continuing,
            EndingNextFrame,
            Over
        }

        [Flags]
        public enum WeaponSpawnFlags : uint
        {
            None = 0,
            WithHolster = 1,
            WithoutHolster = 2,
            AsMissile = 4,
            WithPhysics = 8,
            WithStaticPhysics = 16,
            UseAnimationSpeed = 32,
            CannotBePickedUp = 64
        }

        public static Mission Current { get; set; }

        public event Action<Agent, SpawnedItemEntity> OnItemPickUp;

        public event Func<bool> IsAgentInteractionAllowed_AdditionalCondition;

        public MissionState MissionState { get; }

        public MissionInitializerRecord InitializerRecord => _initializerRecord;

        public string SceneName => InitializerRecord.SceneName;

        public Scene Scene { get; }

        public State CurrentState { get; private set; }

        public MissionMode Mode { get; private set; }

        public float CurrentTime { get; private set; }

        public bool IsFieldBattle { get; set; }

        public bool IsSiegeBattle { get; set; }

        public bool IsSallyOutBattle { get; set; }

        public bool IsTeleportingAgents { get; set; }

        public List<MissionBehavior> MissionBehaviors { get; } = new List<MissionBehavior>();

        public List<Agent> Agents { get; } = new List<Agent>();

        public List<Agent> AllAgents { get; } = new List<Agent>();

        public List<Team> Teams { get; } = new List<Team>();

        public Team PlayerTeam { get; set; }

        public Team PlayerEnemyTeam { get; set; }

        public Agent MainAgent { get; set; }

        public MatrixFrame CameraFrame { get; set; } = MatrixFrame.Identity;

        public void AddMissionBehavior(MissionBehavior missionBehavior)
        {
            if (missionBehavior == null || MissionBehaviors.Contains(missionBehavior))
            {
                return;
            }
            missionBehavior.Mission = this;
            MissionBehaviors.Add(missionBehavior);
            if (CurrentState != State.NewlyCreated)
            {
                missionBehavior.OnBehaviorInitialize();
            }
        }

        public void RemoveMissionBehavior(MissionBehavior missionBehavior)
        {
            if (missionBehavior != null && MissionBehaviors.Remove(missionBehavior))
            {
                missionBehavior.OnRemoveBehavior();
            }
        }

        public T GetMissionBehavior<T>() where T : class
        {
            return MissionBehaviors.OfType<T>().FirstOrDefault();
        }

        public Team AddTeam(BattleSideEnum side)
        {
            Team team = new Team(this, side);
            Teams.Add(team);
            return team;
        }

        public void AfterStart()
        {
            CurrentState = State.Initializing;
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnBehaviorInitialize();
            }
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.AfterStart();
            }
            CurrentState = State.Continuing;
        }

        public void SetMissionMode(MissionMode newMode, bool atStart)
        {
            MissionMode oldMode = Mode;
            Mode = newMode;
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnMissionModeChange(oldMode, atStart);
            }
        }

        // The battle begins: where the player is a sergeant or the team is under AI control, the
        // side's general orders its formations to charge.
        public void OnDeploymentFinished()
        {
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnDeploymentFinished();
            }
            foreach (Formation formation in Teams.Where(t => t.IsPlayerSergeant || t.IsAIControlled).SelectMany(t => t.FormationsIncludingEmpty).Where(f => f.CountOfUnits > 0).ToList())
            {
                formation.SetBehavior(new BehaviorCharge(formation));
            }
        }

        public void Tick(float dt)
        {
            if (CurrentState == State.Over)
            {
                return;
            }
            if (CurrentState == State.NewlyCreated)
            {
                AfterStart();
            }
            CurrentTime += dt;
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnMissionTick(dt);
            }
            foreach (Agent agent in Agents.ToList())
            {
                if (agent.IsAIControlled)
                {
                    agent.TickAsAI(dt);
                }
            }
            if (CurrentState == State.EndingNextFrame)
            {
                FinishMission();
            }
        }

        public bool IsAgentInteractionAllowed()
        {
            return IsAgentInteractionAllowed_AdditionalCondition == null || IsAgentInteractionAllowed_AdditionalCondition.GetInvocationList().Cast<Func<bool>>().All(condition => condition());
        }

        public void InteractWith(Agent userAgent, Agent otherAgent)
        {
            if (!IsAgentInteractionAllowed())
            {
                return;
            }
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                if (behavior.IsThereAgentAction(userAgent, otherAgent))
                {
                    behavior.OnAgentInteraction(userAgent, otherAgent);
                }
            }
        }

        public bool TryLeave()
        {
            foreach (MissionLogic logic in MissionBehaviors.OfType<MissionLogic>().ToList())
            {
                logic.OnEndMissionRequest(out bool canLeave);
                if (!canLeave)
                {
                    return false;
                }
            }
            EndMission();
            return true;
        }

        public void EndMission()
        {
            if (CurrentState == State.Continuing || CurrentState == State.Initializing || CurrentState == State.NewlyCreated)
            {
                CurrentState = State.EndingNextFrame;
            }
        }

        public void FinishMission()
        {
            if (CurrentState == State.Over)
            {
                return;
            }
            CurrentState = State.Over;
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnEndMissionInternal();
            }
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnEndMission();
            }
            if (Current == this)
            {
                Current = null;
            }
        }

        public Agent SpawnAgent(AgentBuildData agentBuildData, bool spawnFromAgentVisuals = false)
        {
            Agent agent = new Agent(this, _nextAgentIndex++, agentBuildData.AgentCharacter);
            agent.Monster = MBObjectManager.Instance.GetObject<Monster>("human") ?? new Monster();
            Equipment equipment = agentBuildData.AgentData?.AgentOverridenEquipment ?? agentBuildData.AgentCharacter?.Equipment;
            agent.SpawnEquipment = equipment;
            for (int i = 0; i < 5; i++)
            {
                if (agentBuildData.AgentOverridenSpawnMissionEquipment != null)
                {
                    agent.Equipment[i] = agentBuildData.AgentOverridenSpawnMissionEquipment[i];
                }
                else if (equipment != null && equipment[(EquipmentIndex)i].Item != null)
                {
                    agent.Equipment[i] = new MissionWeapon(equipment[(EquipmentIndex)i].Item, null, agentBuildData.AgentBanner);
                }
            }
            agent.WieldedWeapon = agent.Equipment[0];
            if (agentBuildData.AgentInitialPosition.HasValue)
            {
                agent.Position = agentBuildData.AgentInitialPosition.Value;
            }
            Agents.Add(agent);
            AllAgents.Add(agent);
            agent.SetTeam(agentBuildData.AgentTeam, false);
            if (agentBuildData.AgentCharacter != null)
            {
                agent.Team?.GetFormation(agentBuildData.AgentCharacter.DefaultFormationClass)?.AddUnit(agent);
            }
            if (agentBuildData.AgentIsMainAgent)
            {
                MainAgent = agent;
            }
            MissionGameModels.Current?.AgentStatCalculateModel.InitializeAgentStats(agent, equipment, agent.AgentDrivenProperties, agentBuildData);
            agent.UpdateAgentStats();
            EquipmentElement horse = equipment != null ? equipment[EquipmentIndex.Horse] : default(EquipmentElement);
            if (!agentBuildData.AgentNoHorses && horse.Item != null)
            {
                Vec3 position = agent.Position;
                Vec2 direction = agent.LookDirection.AsVec2;
                Agent mount = SpawnMonster(horse, equipment[EquipmentIndex.HorseHarness], in position, in direction);
                agent.Mount(mount);
            }
            return agent;
        }

        /// <summary>
        /// The harness element is ignored in this stub, unlike the game, which puts the harness on
        /// the spawned mount.
        /// </summary>
        public Agent SpawnMonster(EquipmentElement equipmentElement, EquipmentElement harnessRosterElement, in Vec3 initialPosition, in Vec2 initialDirection, int forcedAgentIndex = -1)
        {
            Agent agent = new Agent(this, forcedAgentIndex >= 0 ? forcedAgentIndex : _nextAgentIndex++, null);
            agent.IsHuman = false;
            agent.Monster = equipmentElement.Item?.HorseComponent?.Monster ?? new Monster();
            agent.Position = initialPosition;
            agent.LookDirection = new Vec3(initialDirection.x, initialDirection.y, 0f);
            Agents.Add(agent);
            AllAgents.Add(agent);
            return agent;
        }

        public GameEntity SpawnWeaponWithNewEntity(ref MissionWeapon weapon, WeaponSpawnFlags spawnFlags, MatrixFrame frame)
        {
            GameEntity entity = GameEntity.Instantiate(Scene, weapon.Item?.StringId ?? "weapon", frame);
            SpawnedItemEntity spawnedItem = new SpawnedItemEntity(weapon, spawnFlags);
            entity.AddScriptComponent(spawnedItem);
            return entity;
        }

        public void PickUpItem(Agent agent, SpawnedItemEntity spawnedItem)
        {
            if (spawnedItem == null)
            {
                return;
            }
            OnItemPickUp?.Invoke(agent, spawnedItem);
            spawnedItem.GameEntity?.Remove(0);
        }

        public MBList<Agent> GetNearbyAgents(Vec2 center, float radius, MBList<Agent> resultList)
        {
            foreach (Agent agent in Agents)
            {
                if (agent.Position.AsVec2.Distance(center) <= radius)
                {
                    resultList.Add(agent);
                }
            }
            return resultList;
        }

        public MatrixFrame GetCameraFrame()
        {
            return CameraFrame;
        }

        public Agent FindAgentWithIndex(int agentId)
        {
            return AllAgents.FirstOrDefault(a => a.Index == agentId);
        }

        public void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnAgentHit(affectedAgent, affectorAgent, in affectorWeapon, in blow, in attackCollisionData);
            }
        }

        // A blow alarms the struck agent and the attacker's enemies who see the fight (within 30 m), if
        // they can get alarmed; the behaviours hear of each.
        internal void AlarmAgents(Agent affectedAgent, Agent affectorAgent)
        {
            foreach (Agent agent in Agents.Where(a => a.IsAIControlled && (a == affectedAgent || (a.IsEnemyOf(affectorAgent) && a.Position.Distance(affectorAgent.Position) < 30f))).ToList())
            {
                if (agent.CurrentWatchState != Agent.WatchState.Alarmed && (agent.GetAgentFlags() & AgentFlag.CanGetAlarmed) != 0)
                {
                    agent.CurrentWatchState = Agent.WatchState.Alarmed;
                    agent.AIStateFlags |= Agent.AIStateFlag.Alarmed;
                    foreach (MissionBehavior behavior in MissionBehaviors.ToList())
                    {
                        behavior.OnAgentAlarmedStateChanged(agent, Agent.AIStateFlag.Alarmed);
                    }
                }
            }
        }

        public void KillAgent(Agent agent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            if (agent == null || !Agents.Remove(agent))
            {
                return;
            }
            agent.SetState(agentState);
            agent.Team?.RemoveAgent(agent);
            if (agent.MountAgent != null)
            {
                agent.Mount(null);
            }
            if (MainAgent == agent)
            {
                MainAgent = null;
            }
            foreach (MissionBehavior behavior in MissionBehaviors.ToList())
            {
                behavior.OnAgentRemoved(agent, affectorAgent, agentState, killingBlow);
            }
        }

        // A melee blow as the host's collision gives it: the attacker's wielded weapon makes the blow's
        // weapon record; a blocked blow lands only when the defence results say it crushed through.
        public void MeleeHit(Agent attacker, Agent victim, Blow blow, AttackCollisionData collisionData)
        {
            MissionWeapon weapon = attacker?.WieldedWeapon ?? MissionWeapon.Invalid;
            blow.WeaponRecord.FillAsMeleeBlow(weapon.Item, weapon.Item?.PrimaryWeapon, weapon.IsEmpty ? -1 : 0);
            MissionCombatMechanicsHelper.IsCollisionBoneDifferentThanWeaponAttachBone(in collisionData, blow.WeaponRecord.WeaponAttachBoneIndex);
            if (collisionData.CollisionResult == CombatCollisionResult.Blocked)
            {
                float defenderStunPeriod = 0f;
                float attackerStunPeriod = 0f;
                bool crushedThrough = false;
                bool chamber = false;
                MissionCombatMechanicsHelper.GetDefendCollisionResults(attacker, victim, collisionData.CollisionResult, blow.WeaponRecord.AffectorWeaponSlotOrMissileIndex, false, blow.StrikeType, collisionData.AttackDirection, 0.5f, 1f, false, false, false, ref defenderStunPeriod, ref attackerStunPeriod, ref crushedThrough, ref chamber);
                Console.WriteLine("[combat] " + victim?.Character?.Name + (crushedThrough ? " blocks, but the blow crushes through" : " blocks the blow"));
                if (!crushedThrough)
                {
                    return;
                }
            }
            DecideWeaponCollisionReaction(blow, ref collisionData, attacker, victim, false, false, out MeleeCollisionReaction colReaction);
            float momentumRemaining = 1f;
            HitParticleResultData hitParticleResultData = default(HitParticleResultData);
            MeleeHitCallback(ref collisionData, attacker, victim, null, ref momentumRemaining, ref colReaction, default(CrushThroughState), blow.Direction, blow.SwingDirection, ref hitParticleResultData, false);
            Console.WriteLine("[combat] " + colReaction + ", momentum left " + momentumRemaining.ToString("0.##"));
            victim?.RegisterBlow(blow, ref collisionData);
        }

        /// <summary>
        /// Only the shield-block flag is read here: a shield block gives Bounced and anything else
        /// SlicedThrough, while the blow, both agents and the fatal and shrugged-off flags are
        /// ignored, unlike the game, which weighs them in choosing the reaction.
        /// </summary>
        private void DecideWeaponCollisionReaction(Blow registeredBlow, ref AttackCollisionData collisionData, Agent attacker, Agent defender, bool isFatalHit, bool isShruggedOff, out MeleeCollisionReaction colReaction)
        {
            colReaction = collisionData.AttackBlockedWithShield ? MeleeCollisionReaction.Bounced : MeleeCollisionReaction.SlicedThrough;
        }

        /// <summary>
        /// Only the momentum is set in this stub: any reaction but SlicedThrough zeroes it, and a
        /// slice leaves the 1 that MeleeHit passes in; every other argument is ignored.
        /// </summary>
        private void MeleeHitCallback(ref AttackCollisionData collisionData, Agent attacker, Agent victim, GameEntity realHitEntity, ref float inOutMomentumRemaining, ref MeleeCollisionReaction colReaction, CrushThroughState crushThroughState, Vec3 blowDir, Vec3 swingDir, ref HitParticleResultData hitParticleResultData, bool crushedThroughWithoutAgentCollision)
        {
            if (colReaction != MeleeCollisionReaction.SlicedThrough)
            {
                inOutMomentumRemaining = 0f;
            }
        }
    }
}
