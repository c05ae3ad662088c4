/*
 * Drives one scripted ship that carries soldiers to a landing point. The constructor reads start
 * and stop marker frames from the parent scene entity, removes the markers and spawns the ship
 * prefab at the start. CreateSoldiers then places agents on the ship's spawn points. Tick is
 * called every frame: it shrinks the sail, rocks the hull and moves the ship until it is within 1
 * unit of the stop point. After that it releases the AI and keeps killing tracked agents that run
 * away or drop below height 10. _agents holds only non-player soldiers, and OnAgentKilled keeps it
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
    internal class ShipSystem
    {
        private readonly float Speed = 5f;
        private MatrixFrame positionToStop;
        private MatrixFrame positionToSpawn;
        private GameEntity ship;
        private GameEntity _sail;
        private GameEntity _sailRope;
        private float xAngle = 0f;
        private readonly float zHeight = 0f;
        private bool shouldNegativeWave = false;
        internal bool HasReachedPoint;
        private readonly List<Agent> _agents;
        internal Dictionary<Agent, GameEntity> _agentPos;
        private bool _sailInProgress;
        private readonly ShipType shipType;

        /// <summary>
        /// Each marker tag must exist under the parent, or First throws. The markers are removed
        /// once their frames are read.
        /// </summary>
        public ShipSystem(GameEntity parent, ShipType stype)
        {
            var stopMarker = parent.CollectChildrenEntitiesWithTag("ship_body_stop").First();
            positionToStop = stopMarker.GetGlobalFrame();
            stopMarker.Remove(-1);

            var startMarker = parent.CollectChildrenEntitiesWithTag("ship_body_start").First();
            positionToSpawn = startMarker.GetGlobalFrame();
            startMarker.Remove(-1);

            _agents = new List<Agent>();
            _agentPos = new Dictionary<Agent, GameEntity>();
            shipType = stype;
            CreateShip();
        }

        public void CreateShip()
        {
            // Attackers get the "ship_targ" prefab and every other ShipType gets "ship_vela". The
            // prefab must contain "sail" and "sail_rope" children.
            ship = GameEntity.Instantiate(Mission.Current.Scene, GetShipName(), positionToSpawn);
            _sail = ship.CollectChildrenEntitiesWithTag("sail").First();
            _sailRope = ship.CollectChildrenEntitiesWithTag("sail_rope").First();
        }

        private string GetShipName()
        {
            if (shipType == ShipType.Attacker)
            {
                return "ship_targ";
            }
            return "ship_vela";
        }

        public void OnAgentKilled(Agent a)
        {
            if (_agents.Contains(a))
            {
                _agents.Remove(a);
            }
        }

        /// <summary>
        /// Rocks the hull about X toward a random target angle. The current angle is converted to
        /// degrees. Example: rising with target 0, once the angle passes 0 the direction flips to
        /// negative and the new target is minus RandomInt(10) degrees. Until then each tick rotates
        /// by dt times 0.01 to 0.05 in the current direction. After arrival the target is reset to
        /// 0 every tick, so the swing stays around level.
        /// </summary>
        private void SeaWave(float dt)
        {
            if (HasReachedPoint)
                xAngle = 0;
            var matrix = ship.GetGlobalFrame();
            var vec3 = matrix.rotation.GetEulerAngles();
            var angle = vec3.X * (180.0 / Math.PI);
            if ((shouldNegativeWave && angle < xAngle) ||
                !shouldNegativeWave && angle > xAngle)
            {
                shouldNegativeWave = !shouldNegativeWave;
                xAngle = MBRandom.RandomInt(10) * (shouldNegativeWave ? -1 : 1);
            }
            else
            {
                matrix.rotation.ApplyEulerAngles(new Vec3(dt * MBRandom.RandomFloatRanged(0.01f, 0.05f) * (shouldNegativeWave ? -1 : 1), 0f, 0f, -1f));
                ship.SetGlobalFrame(ref matrix);
            }
        }

        public void Tick(float dt)
        {
            TickSails(dt);
            SeaWave(dt);

            if (HasReachedPoint)
            {
                foreach (var agent in _agents.ToList())
                {
                    if (agent.Health > 0)
                    {
                        if (agent.IsRunningAway)
                        {
                            // A runaway is removed with a self-inflicted fake blow, so no enemy
                            // gets the kill.
                            var blow = BattleHelper.CreateFakeBlow(agent, agent);
                            agent.Die(blow);
                        }
                        else if (agent.Position.z < 10f)
                        {
                            var blow = BattleHelper.CreateFakeBlow(agent, agent);
                            agent.Die(blow);
                        }
                    }
                    else if (agent.Position.z < 10f)
                    {
                        var blow = BattleHelper.CreateFakeBlow(agent, agent);
                        agent.Die(blow);
                    }
                }
            }
            else
            {
                // While the ship is sailing, any tracked agent below height 10 is killed.
                foreach (var agent in _agents.ToList())
                {
                    if (agent.Position.z < 10f)
                    {
                        var blow = BattleHelper.CreateFakeBlow(agent, agent);
                        agent.Die(blow);
                    }
                    if (_agentPos.ContainsKey(agent))
                    {
                        var space = _agentPos[agent];
                        // A non-player agent within 0.5 of its assigned spawn point is teleported
                        // back onto it. This keeps it pinned to the moving deck.
                        if (space.GlobalPosition.Distance(agent.Position) < 0.5f)
                        {
                            if (!agent.IsPlayerControlled)
                            {
                                agent.TeleportToPosition(space.GlobalPosition);
                            }
                        }
                    }
                }

                // Arrival within 1 unit unpauses the AI and lets the soldiers fire at will. It
                // also removes the rope and starts the sail-shrinking animation.
                if (ship.GlobalPosition.Distance(positionToStop.origin) < 1f)
                {
                    HasReachedPoint = true;
                    foreach (var agent in _agents)
                    {
                        agent.SetIsAIPaused(false);
                        agent.SetFiringOrder(FiringOrder.RangedWeaponUsageOrderEnum.FireAtWill);
                    }

                    _sailInProgress = true;
                    _sailRope.Remove(-1);
                }
                else
                {
                    Move(dt);
                }
            }
        }

        /// <summary>
        /// Speed is 5 until the ship is within 50 units, then drops by (50 - distance) / 15 with a
        /// floor of 1. Example: at distance 20, 5 - 30 / 15 = 3. Strafe shifts the local frame
        /// sideways by speed times dt. The method always returns true.
        /// </summary>
        public bool Move(float dt)
        {
            var distanceToTarget = ship.GlobalPosition.Distance(positionToStop.origin);
            var shipSpeed = Speed;
            if (distanceToTarget < 50f)
            {
                shipSpeed -= ((50 - distanceToTarget) / 15f);
                shipSpeed = MathF.Max(shipSpeed, 1);
            }

            var shipframe = ship.GetFrame();
            shipframe.Strafe(shipSpeed * dt);
            ship.SetFrame(ref shipframe);
            return true;
        }

        /// <summary>
        /// Each tick scales the sail's Y and Z by a further 0.99. Starting from 1, both fall to
        /// 0.00001 after roughly 1150 ticks, and then the animation stops.
        /// </summary>
        internal void TickSails(float dt)
        {
            if (_sailInProgress)
            {
                var sailFrame = _sail.GetFrame();
                var sailScale = sailFrame.GetScale();
                sailScale = new Vec3(sailScale.x, 0.99f, 0.99f, -1f);
                sailFrame.Scale(sailScale);
                _sail.SetFrame(ref sailFrame);

                var newScale = sailFrame.GetScale();
                if (newScale.y <= 0.00001f && newScale.z <= 0.00001f)
                {
                    _sailInProgress = false;
                }
            }
        }

        /// <summary>
        /// Spawn points tagged "ship_sp" are used up in list order. Agents left over once they run
        /// out are not placed.
        /// </summary>
        internal void CreateSoldiers(List<Agent> agents)
        {
            List<GameEntity> spawnPoints = ship.CollectChildrenEntitiesWithTag("ship_sp");
            foreach (var agent in agents)
            {
                SpawnSoldier(agent, ref spawnPoints);
            }
        }

        /// <summary>
        /// The caller's list is shared by ref so that each used point is removed for later agents.
        /// An empty list leaves the agent where it is.
        /// </summary>
        private void SpawnSoldier(Agent agent, ref List<GameEntity> spawnPoints, int index = 0)
        {
            if (spawnPoints.Count == 0)
                return;
            var positionFrame = spawnPoints[index];
            // A player flying a dragon is teleported onto the first point without using it up and
            // is not recorded.
            if (agent.IsPlayerControlled && SubModule.DragonBehavior.DragonEquipped(Hero.MainHero) && SubModule.DragonBehavior.FlightEnabled)
            {
                var vec3 = new Vec3(positionFrame.GlobalPosition.X, positionFrame.GlobalPosition.Y, positionFrame.GlobalPosition.Z, -1f);
                vec3.RotateAboutZ((float)Math.PI);
                agent.TeleportToPosition(positionFrame.GlobalPosition);
            }
            else
            {
                agent.TeleportToPosition(positionFrame.GlobalPosition);
                spawnPoints.Remove(positionFrame);
                // Add throws if the same agent is placed twice. The player gets a recorded point
                // but is left out of _agents, so it is never re-snapped or killed by Tick.
                _agentPos.Add(agent, positionFrame);
                if (!agent.IsPlayerControlled)
                {
                    agent.SetFiringOrder(FiringOrder.RangedWeaponUsageOrderEnum.HoldYourFire);
                    _agents.Add(agent);
                }
            }
        }
    }
}
