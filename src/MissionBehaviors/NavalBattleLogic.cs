/*
 * Puts each side's troops onto ships for a naval battle and then runs those ships every frame.
 * Once the main agent exists and the mission is continuing, spawnpoint entities are read from two
 * tagged groups into fixed arrays. Each side's active agents are split into ShipSystem instances
 * of up to 123 agents each, and the spawnpoint entities are then removed. After that setup, every
 * tick advances each ship and moves the two looping sounds to the player. Each removed agent is
 * passed to every ship and queued for fading. Fall damage and reinforcements spawned below a
 * height of 10 are turned into deaths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages.FromClient;
using SandBox.SandBoxHelpers;
using SandBox.View.Missions;
using TaleWorlds.Core;
using TaleWorlds.DotNet;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.ObjectSystem;


namespace ROT.MissionBehaviors
{
    class NavalBattleLogic : MissionLogic
    {
        
        public bool IsEverythingSetup;
        
        /// <summary>
        /// Set true only by CreateShipsAndMoveToPosition, so setup runs once and ships and sounds
        /// tick only after it.
        /// </summary>
        public bool areShipsReady = false;

        /// <summary>
        /// Filled only by CreateShip; each entry is ticked every frame and told about every removed
        /// agent.
        /// </summary>
        private readonly List<ShipSystem> _ships;
        /// <summary>
        /// Slot N-1 holds the entity tagged "ship_sp_N", so tag numbers 1 to 50 fit; slots with no
        /// matching tag stay null.
        /// </summary>
        private readonly GameEntity[] sceneDefenderSpawnpoints = new GameEntity[50];
        private readonly GameEntity[] sceneAttackerSpawnpoints = new GameEntity[50];

        private MissionAgentSpawnLogic _spawnLogic;
        
        private SoundEvent _soundSail;
        private SoundEvent _soundMove;

        private readonly string _attackerCulture;
        private readonly string _defenderCulture;


        /// <summary>
        /// Every removed agent is queued here and faded out in batches from OnMissionTick.
        /// </summary>
        private readonly List<Agent> _agentsToRemove = new List<Agent>();

        public NavalBattleLogic(string attackerCulture, string defenderCulture)
        {
            _ships = new List<ShipSystem>();
            _attackerCulture = attackerCulture;
            _defenderCulture = defenderCulture;
        }

        /// <summary>
        /// Checks every active agent of the reinforced side, not only the new ones, and makes dead
        /// any agent whose height is below 10.
        /// </summary>
        private void _spawnLogic_OnReinforcementsSpawned(BattleSideEnum side, int count)
        {
            foreach (var team in Mission.Teams)
            {
                if (team.Side == side)
                {
                    // Iterates over a copy, so making agents dead does not alter the collection
                    // being looped over.
                    foreach (Agent activeAgent in team.ActiveAgents.ToArray())
                    {
                        if (activeAgent.Position.z < 10.0f)
                        {
                            activeAgent.MakeDead(false, ActionIndexValueCache.act_none);
                        }
                    }
                }
            }   
        }

        public override void AfterStart()
        {
            // With no spawn logic behaviour in the mission, the reinforcement height check never
            // runs.
            _spawnLogic = Mission.Current.GetMissionBehavior<MissionAgentSpawnLogic>();
            if(_spawnLogic != null)
                _spawnLogic.OnReinforcementsSpawned += _spawnLogic_OnReinforcementsSpawned;
            int eventId = SoundEvent.GetEventIdFromString("ship_sail");
            _soundSail = SoundEvent.CreateEvent(eventId, Mission.Current.Scene);
            eventId = SoundEvent.GetEventIdFromString("ship_move");
            _soundMove = SoundEvent.CreateEvent(eventId, Mission.Current.Scene);

            // Both sounds start at mission start, but TickSounds only moves them to the player
            // once the ships are ready.
            _soundSail.Play();
            _soundMove.Play();

            
        }


        private void TickSounds(float dt)
        {
            if (Mission.Current.MainAgent != null)
            {
                Vec3 pos = Mission.Current.MainAgent.Frame.origin;
                _soundMove.SetPosition(pos);
                _soundSail.SetPosition(pos);
            }
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            foreach (var shipSystem in _ships)
            {
                // Every ship is told about the removal, whichever side the agent was on.
                shipSystem.OnAgentKilled(affectedAgent); 
            }
            _agentsToRemove.Add(affectedAgent);
        }

        public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            // Any fall damage, whatever its amount, is turned into death.
            if (attackCollisionData.IsFallDamage)
            {
                affectedAgent.MakeDead(false, ActionIndexValueCache.act_none);
            }
        }


        public override void OnMissionTick(float dt)
        {
            if (!areShipsReady)
            {
                // Setup waits for a main agent and the Continuing state, and is retried each tick
                // until then.
                if (Mission.MainAgent != null && Mission.CurrentState == Mission.State.Continuing)
                {
                   CreateShipsAndMoveToPosition();
                }
            }

            bool hasUnGarbaged = false;
            if (areShipsReady)
            {
                foreach (var t in _ships)
                {
                    t.Tick(dt);
                    // The queue is flushed at most once per tick, by the first ship that has not
                    // reached its point. While every ship has arrived, agents keep building up
                    // until some ship is moving again.
                    if (!hasUnGarbaged && !t.HasReachedPoint)
                    {
                        hasUnGarbaged = true;
                        MissionHelper.FadeOutAgents(_agentsToRemove, true, true);
                        _agentsToRemove.Clear();
                    }
                }
                TickSounds(dt);
            }
        }

        public override void OnEndMissionInternal()
        {
            base.OnEndMissionInternal();
        }




        public override void OnDeploymentFinished()
        {

        }



        private void CreateShipsAndMoveToPosition()
        {
            SetupSpawnpoints();
            areShipsReady = true;
        }

        private void SetupSpawnpoints()
        {
            GameEntity parent = Mission.Scene.FindEntityWithTag("ship_defender_spawnpoint_group");
            ReadSpawnpoints(parent, true);

            parent = Mission.Scene.FindEntityWithTag("ship_attacker_spawnpoint_group");
            ReadSpawnpoints(parent, false);

            // Inital ship creation handling

            int playersPerShip = 123;

            List<Agent> allAttackerAgents = Mission.Teams.Where((t) => t.Side == BattleSideEnum.Attacker).SelectMany((t) => t.ActiveAgents).ToList();
            List<Agent> allDefenderAgents = Mission.Teams.Where((t) => t.Side == BattleSideEnum.Defender).SelectMany((t) => t.ActiveAgents).ToList();

            // Ceiling division gives ships needed: 250 agents is 2 remainder 4, so 3 ships; 246
            // agents is exactly 2; 0 agents gives 0 ships.
            int shipCountAttacker = allAttackerAgents.Count / playersPerShip + (allAttackerAgents.Count % playersPerShip == 0 ? 0 : 1);
            int shipCountDefender = allDefenderAgents.Count / playersPerShip + (allDefenderAgents.Count % playersPerShip == 0 ? 0 : 1);


            // Keep the ship counts of both sides within one of each other
            if (shipCountAttacker - shipCountDefender > 1)
            {
                // Example: 5 attacker ships versus 2 raises defenders to 4. Ships beyond what the
                // agents fill get an empty soldier list.
                shipCountDefender = shipCountAttacker - 1;
            }

            if (shipCountDefender - shipCountAttacker > 1)
            {
                shipCountAttacker = shipCountDefender - 1;
            }

            CreateShip(allAttackerAgents, BattleSideEnum.Attacker, shipCountAttacker, 0);
            // When the defender count was lowered to one below the attacker count, this side
            // starts one spawnpoint further along its array, e.g. 3 versus 2 ships uses indices 1
            // and 2 here instead of 0 and 1.
            CreateShip(allDefenderAgents, BattleSideEnum.Defender, shipCountDefender, shipCountDefender < shipCountAttacker ? 1 : 0);

            
            // Remove the spawnpoint entities
            foreach (GameEntity gameEntity in sceneDefenderSpawnpoints)
            {
                if (gameEntity == null) continue;
                // The spawnpoint markers are removed only after every ship has been built from
                // them; empty slots are skipped.
                gameEntity.Remove(-1);
            }
            foreach (GameEntity gameEntity in sceneAttackerSpawnpoints)
            {
                if (gameEntity == null) continue;
                gameEntity.Remove(-1);
            }
        }

        /// <summary>
        /// Takes agents from the front of the caller's list and removes them, so each ship gets the
        /// next group. With 250 agents and 3 ships the groups are 123, 123 and 4.
        /// </summary>
        void CreateShip(List<Agent> agents, BattleSideEnum side, int shipCount, int offset)
        {
            var spawnpoints = side == BattleSideEnum.Attacker ? sceneAttackerSpawnpoints : sceneDefenderSpawnpoints;
            for (int i = offset; i < shipCount + offset; i++)
            {
                var spawnpointEntity = spawnpoints[i];

                ShipSystem shipSystem = new ShipSystem(spawnpointEntity,side == BattleSideEnum.Attacker ? ShipType.Attacker : ShipType.Defender);

                int agentCount = Math.Min(123, agents.Count);

                shipSystem.CreateSoldiers(agents.Take(agentCount).ToList());
                agents.RemoveRange(0,agentCount);
                _ships.Add(shipSystem);
            }
        }

        /// <summary>
        /// The number after "ship_sp_" on the first tag containing that text picks the slot. For
        /// example "ship_sp_3" fills index 2, and a later entity with the same number overwrites an
        /// earlier one.
        /// </summary>
        void ReadSpawnpoints(GameEntity parent, bool isDefender)
        {
            List<GameEntity> entitiesWithTag = BattleHelper.CollectChildrenEntitiesWithTag(parent, "ship_body_spawnpoint");
            foreach (var entity in entitiesWithTag)
            {
                int index = 0;
                foreach (var tag in entity.Tags)
                {
                    if (tag.Contains("ship_sp_"))
                    {
                        index = int.Parse(tag.Replace("ship_sp_", ""));
                        break;
                    }
                }
            
                if(isDefender)
                    sceneDefenderSpawnpoints[index - 1] = entity;
                else
                    sceneAttackerSpawnpoints[index - 1] = entity;
            }
        }
    }
}
