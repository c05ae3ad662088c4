/*
 * Keeps per-dragon breath and charge state for AI riders on dragon mounts and drives it once per
 * mission tick. Initialize gathers the riders into list and adds one slot to each parallel list
 * per rider, so index i in every list belongs to the same rider; Tick must keep those lists the
 * same length. Tick walks the riders and drops any that lost their mount or died. It then ramps
 * and ends active breaths, reopens breath after a cooldown, starts a breath when a target is lined
 * up, and calls the behavior's charge tick while the rider moves. Two shared half-second timers
 * pace the breath and charge checks for all riders together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
namespace ROT.Dragon
{
    static class AIDragon
    {
        /// <summary>
        /// Holds riders, not mounts; every other per-rider list is indexed in step with this one.
        /// </summary>
        public static List<Agent> list = new List<Agent>();
        /// <summary>
        /// Stays true after the first Initialize until Tick sees no mission, so later Initialize
        /// calls do nothing.
        /// </summary>
        public static bool initialized = false;
        /// <summary>
        /// Per-rider ramp from 0 to 1 passed to the head movement while breathing; it grows 0.01
        /// per tick, so it reaches 1 after 100 unpaused ticks, and it is set back to 0 when the
        /// breath ends.
        /// </summary>
        public static List<float> amount = new List<float>();
        public static List<bool> fireInProgress = new List<bool>();
        /// <summary>
        /// Empty entity holding the breath particle; it is non-null only while a breath effect is
        /// attached.
        /// </summary>
        public static List<GameEntity> particleEntity = new List<GameEntity>();
        public static List<ParticleSystem> fireParticle = new List<ParticleSystem>();
        /// <summary>
        /// False from the moment a breath starts until its 20 second cooldown in fireStartTimer
        /// elapses.
        /// </summary>
        public static List<bool> canFire = new List<bool>();
        public static List<Timer> fireStartTimer = new List<Timer>();
        /// <summary>
        /// Shared by all riders: within one tick every rider sees the same Check result, and both
        /// timers are replaced after the rider loop once elapsed.
        /// </summary>
        public static Timer fireTimer = null, chargeTimer = null;
        internal static void Initialize()
        {
            if (!initialized)
            {
                // Picks AI-controlled human riders, other than the player's agent, that are active
                // and whose mount has the dragon or dragonfly monster usage.
                list = Mission.Current.Agents.Where(agent => agent.IsHuman && agent.IsAIControlled && agent.MountAgent != null && agent.IsActive() && (agent.MountAgent.Monster.MonsterUsage == "dragonfly" || agent.MountAgent.Monster.MonsterUsage == "dragon") && agent != Agent.Main).ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    canFire.Add(true);
                    fireInProgress.Add(false);
                    particleEntity.Add(null);
                    fireParticle.Add(null);
                    fireStartTimer.Add(null);
                    amount.Add(0);
                    // Each mount gets its own hit-counting component.
                    list[i].MountAgent.AddComponent(new DragonMountComponent(list[i].MountAgent));
                }
                // Both timers start at the current mission time with a 0.5 second duration.
                fireTimer = new Timer(Mission.Current.CurrentTime, 0.5f);
                chargeTimer = new Timer(Mission.Current.CurrentTime, 0.5f);
                initialized = true;
            }
        }
        internal static void Tick(MissionBehaviors.ROTDragonMissionBehavior behavior, Mission currentMission, Scene scene)
        {
            // With no mission the state is cleared, so the next Initialize rebuilds it.
            if (currentMission == null)
            {
                fireTimer = null;
                chargeTimer = null;
                fireStartTimer.Clear();
                fireInProgress.Clear();
                particleEntity.Clear();
                fireParticle.Clear();
                amount.Clear();
                canFire.Clear();
                initialized = false;
            }
            else if (initialized)
            {
                if (!MBCommon.IsPaused)
                {
                    float currentTime = Mission.Current.CurrentTime;
                    // Walks backwards so that RemoveAt on index i does not shift riders not yet
                    // visited.
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        // A dismounted or dead rider is dropped from every parallel list at the
                        // same index. A breath still burning is taken off the mount first.
                        if (list[i].MountAgent == null || list[i].Health <= 0f)
                        {
                            if (particleEntity[i] != null)
                            {
                                particleEntity[i].RemoveAllParticleSystems();
                                // The particle is detached from bone 8 of the parent's skeleton,
                                // the bone it was added to when the breath started; with no parent
                                // only the particle systems are removed.
                                particleEntity[i].Parent?.Skeleton.RemoveBoneComponent(8, fireParticle[i]);
                            }
                            list.RemoveAt(i);
                            canFire.RemoveAt(i);
                            fireInProgress.RemoveAt(i);
                            fireStartTimer.RemoveAt(i);
                            fireParticle.RemoveAt(i);
                            particleEntity.RemoveAt(i);
                            amount.RemoveAt(i);
                        }

                        else
                        {
                            // Dragonfly riders stay tracked so they can be removed, but they get
                            // no breath or charge handling.
                            if (list[i].MountAgent != null && list[i].MountAgent.Monster.MonsterUsage == "dragon")
                            {
                                if (fireInProgress[i])
                                {
                                    MissionBehaviors.ROTDragonMissionBehavior.DragonHeadMovement(list[i], true, true, amount[i]);
                                    amount[i] = amount[i] + 0.01f;
                                    if (amount[i] > 1f)
                                    {
                                        amount[i] = 1f;
                                    }

                                    // While breathing, FireTick runs only in ticks where the
                                    // shared fire timer has elapsed, not every frame.
                                    if (fireTimer.Check(currentTime))
                                    {
                                        behavior.FireTick(list[i], particleEntity[i]);
                                    }

                                    // The act_fire_03 action on the mount ends the breath: the
                                    // effect is taken off, the rider stops looking at the target
                                    // and a 20 second cooldown begins.
                                    if (list[i].MountAgent.GetCurrentAction(0).Name == "act_fire_03")
                                    {
                                        if (particleEntity[i] != null)
                                        {
                                            particleEntity[i].RemoveAllParticleSystems();
                                            list[i].MountAgent.AgentVisuals.GetSkeleton().RemoveBoneComponent(8, fireParticle[i]);
                                            list[i].MountAgent.AgentVisuals.RemoveChildEntity(particleEntity[i]);
                                            particleEntity[i] = null;
                                            fireParticle[i] = null;
                                        }

                                        fireInProgress[i] = false;
                                        fireStartTimer[i] = new Timer(currentTime, 20f);
                                        list[i].ResetLookAgent();
                                        amount[i] = 0f;
                                    }
                                }

                                // Once the cooldown elapses, breath is allowed again and the timer
                                // is cleared so this check stops.
                                if (fireStartTimer[i] != null)
                                {
                                    if (fireStartTimer[i].Check(currentTime))
                                    {
                                        canFire[i] = true;
                                        fireStartTimer[i] = null;
                                    }
                                }

                                if (canFire[i] == true)
                                {
                                    if (fireTimer.Check(currentTime))
                                    {
                                        if (list[i].GetTargetAgent() != null)
                                        {
                                            Agent targetAgent = list[i].GetTargetAgent();
                                            // Direction to the target with height removed, so the
                                            // angle test below compares heading on the horizontal
                                            // plane only.
                                            Vec3 targetPosNormalized = (targetAgent.Position - list[i].MountAgent.Position);
                                            targetPosNormalized.z = 0;
                                            targetPosNormalized.Normalize();
                                            float angle = Vec3.AngleBetweenTwoVectors(list[i].MountAgent.Frame.rotation.f, targetPosNormalized);
                                            // A breath starts only when none is running, the mount
                                            // faces within 0.2 radians (about 11.5 degrees) of the
                                            // target, and the height gap is under 2.5.
                                            if (fireInProgress[i] == false && angle < 0.2f && Math.Abs(targetAgent.Position.z - list[i].MountAgent.Position.z) < 2.50f)
                                            {
                                                // The ray starts one up-vector above the mount
                                                // origin and runs straight ahead for 10 times the
                                                // agent scale plus 0.5, so a mount at scale 1.5
                                                // checks 15.5 ahead; any entity or terrain hit
                                                // blocks the breath.
                                                Vec3 rayBegin = list[i].MountAgent.Frame.origin + list[i].MountAgent.Frame.rotation.u;
                                                Vec3 rayEnd = list[i].MountAgent.Frame.origin + list[i].MountAgent.Frame.rotation.u + list[i].MountAgent.Frame.rotation.f * (10 * list[i].MountAgent.AgentScale + 0.5f);
                                                bool rayCast = Mission.Current.Scene.RayCastForClosestEntityOrTerrain(rayBegin, rayEnd, out _, 0.01f, BodyFlags.OnlyCollideWithRaycast);
                                                if (!rayCast)
                                                {
                                                    // Squared distance from rider to target, compared
                                                    // with 36 squared (1296) so no square root is
                                                    // needed, giving a reach of 36.
                                                    float disSquared = (list[i].Position.x - targetAgent.Position.x) * (list[i].Position.x - targetAgent.Position.x) + (list[i].Position.y - targetAgent.Position.y) * (list[i].Position.y - targetAgent.Position.y) + (list[i].Position.z - targetAgent.Position.z) * (list[i].Position.z - targetAgent.Position.z);
                                                    float range = 36 * 36;
                                                    if (disSquared <= range)
                                                    {
                                                        // canFire returns to true only through
                                                        // fireStartTimer, which is set when act_fire_03 ends
                                                        // the breath.
                                                        canFire[i] = false;
                                                        list[i].SetLookAgent(targetAgent);
                                                        fireInProgress[i] = true;
                                                        Skeleton skeleton = list[i].MountAgent.AgentVisuals.GetSkeleton();
                                                        // The animation, particle and sound are set up only
                                                        // when no effect entity exists yet.
                                                        if (particleEntity[i] == null)
                                                        {
                                                            // The same fire action, index 8 of fireActions,
                                                            // plays on the mount and the rider so both animate
                                                            // together.
                                                            list[i].MountAgent.SetActionChannel(0, MissionBehaviors.ROTDragonMissionBehavior.fireActions[8], false, 0ul, 0f, 1f, -0.2f, 0.4f, 0f, false, -0.2f, 0, true);
                                                            list[i].SetActionChannel(0, MissionBehaviors.ROTDragonMissionBehavior.fireActions[8], false, 0ul, 0f, 1f, -0.2f, 0.4f, 0f, false, -0.2f, 0, true);

                                                            particleEntity[i] = GameEntity.CreateEmpty(scene);
                                                            MatrixFrame particlePos = new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f));
                                                            particlePos.Elevate(0f);
                                                            fireParticle[i] = ParticleSystem.CreateParticleSystemAttachedToEntity("dragon_fire_air", particleEntity[i], ref particlePos);
                                                            if (fireParticle[i] != null)
                                                            {
                                                                // The entity is parented to the mount's visuals and
                                                                // the particle bound to bone 8 only when creation
                                                                // succeeded; removal later uses the same bone.
                                                                list[i].MountAgent.AgentVisuals.AddChildEntity(particleEntity[i]);
                                                                skeleton.AddComponentToBone(8, fireParticle[i]);
                                                            }

                                                            SoundEvent fireBreath = SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("dragonfire"), Mission.Current.Scene);
                                                            Vec3 maxDistance = new Vec3(200, 200, 200);
                                                            fireBreath.SetEventMinMaxDistance(maxDistance);
                                                            fireBreath.PlayInPosition(list[i].Position);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Charge ticks run only for riders moving at 0.5 or faster, paced
                                // by the shared charge timer.
                                if (list[i].MovementVelocity.Length >= 0.5f)
                                {
                                    if (chargeTimer.Check(currentTime))
                                    {
                                        behavior.ChargeTick(list[i], true);
                                    }
                                }
                            }
                        }
                    }
                    // The timers are renewed only after all riders have been processed, so every
                    // rider in this tick saw the same elapsed result.
                    if (fireTimer.Check(currentTime))
                    {
                        fireTimer = new Timer(Mission.Current.CurrentTime, 0.5f);
                    }
                    if (chargeTimer.Check(currentTime))
                    {
                        chargeTimer = new Timer(Mission.Current.CurrentTime, 0.5f);
                    }
                }
            }
        }
    }
}
