/*
 * Drives the player's rideable dragon in a mission, switching between a ground form and a flight
 * form by spawning a replacement mount. Tick reads the current mount's monster usage. The "dragon"
 * branch handles ground fire with a raycast check, a 0 to 1 head blend in amount, and take-off.
 * The "dragonfly" branch handles timed air fire and keeps the flying mount on a "dragon_plane"
 * floor entity rebuilt at the stored height, landing once that height reaches the terrain. Its
 * state lives in static fields shared by both branches and cleared by the reset path when the
 * player has no mount, and ChangePlayerMount swaps the rider's mount through reflection.
 */
using TaleWorlds.Engine;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Library;
using static TaleWorlds.Core.WeaponComponentData;
using System;
using System.Collections.Generic;
using ROT.MissionBehaviors;
using TaleWorlds.InputSystem;
using SandBox.Missions.AgentBehaviors;
using SandBox.Missions.MissionLogics;
using psai.net;
using TaleWorlds.SaveSystem;
using Timer = TaleWorlds.Core.Timer;

namespace ROT.Dragon
{
    /// <summary>
    /// Being static, its fields carry one player's dragon state from one Tick call to the next, and
    /// they must be reset when the mount goes away.
    /// </summary>
    internal static class PlayerDragon
    {
        /// <summary>
        /// Set the first time a dragon or dragonfly tick runs, so the mount component and timers
        /// are created once per mount. It is cleared by the no-mount reset and on landing.
        /// </summary>
        public static bool initialized= false;

        /// <summary>
        /// True once the flight branch has placed its first floor and teleported the rider; while
        /// it is true, each call replaces the floor instead. Landing and the reset clear it.
        /// </summary>
        public static bool dragonRepositionFlight = false;
        /// <summary>
        /// Fire blend from 0 to 1 handed to DragonHeadMovement on the ground. It rises by 0.01 per
        /// call while fireInProgress and falls by 0.01 afterwards, so a full ramp spans about 100
        /// calls each way.
        /// </summary>
        public static float amount=0;
        /// <summary>
        /// Z of the flight floor. Take-off and the first flight call read it from the mount
        /// entity's frame, and later calls raise or lower it by input, within a 4500 cap for
        /// climbing and the terrain height for landing.
        /// </summary>
        public static float height=1;
        /// <summary>
        /// Current "dragon_plane" entity under the flying mount; every flight call after the first
        /// removes it and instantiates a new one.
        /// </summary>
        private static GameEntity dragonFakeFloor=null;
        /// <summary>
        /// On the ground it is set by the fire key after a clear raycast and cleared when the mount
        /// plays "act_fire_03". In flight it is set by F and cleared by fireAirTimer or on landing.
        /// </summary>
        public static bool fireInProgress = false;
        /// <summary>
        /// Skeleton stored when fire starts; fireParticle is detached from bone 8 of this same
        /// stored skeleton.
        /// </summary>
        public static Skeleton dragonSkeleton;
        public static ParticleSystem fireParticle= null;
        /// <summary>
        /// Empty entity made a child of the mount's visuals to carry fireParticle. While it is
        /// non-null no new ground fire can begin, and the flight branch skips creating a particle
        /// and sound.
        /// </summary>
        public static GameEntity particleEntity = null;
        /// <summary>
        /// fireTimer and chargeTimer are created with a 0.5 second duration on initialization and
        /// gate FireTick and ChargeTick.
        /// </summary>
        public static Timer fireTimer;
        public static Timer chargeTimer;
        /// <summary>
        /// Flight-only 3 second timer, created without auto-reset, that ends an air fire.
        /// </summary>
        public static Timer fireAirTimer;


        /// <summary>
        /// Runs one step of dragon control for the player. It leaves through the reset when the
        /// mission, player or mount is missing, and otherwise branches on the mount's MonsterUsage.
        /// A take-off or landing in one branch swaps the mount that the later checks read.
        /// </summary>
        internal static void Tick(ROTDragonMissionBehavior behavior, Mission currentMission, Agent mainAgent, Scene scene)
        {
            // Any missing link resets every field, so a later mount starts with no fire, blend or
            // floor left over, and initialization runs again.
            if (currentMission == null || mainAgent == null || mainAgent.MountAgent == null)
            {
                PlayerDragon.dragonRepositionFlight = false;
                // A floor left in this mission's scene is removed; one from an earlier mission went
                // with its scene.
                if (PlayerDragon.dragonFakeFloor != null && PlayerDragon.dragonFakeFloor.Scene == scene)
                    PlayerDragon.dragonFakeFloor.Remove(0);
                PlayerDragon.dragonFakeFloor = null;
                PlayerDragon.amount = 0;
                PlayerDragon.height = 1;
                PlayerDragon.fireInProgress = false;
                // A live particle entity means the fire effect is still attached, so it is emptied
                // and unhooked from bone 8 of the stored skeleton before the references are
                // dropped.
                if (PlayerDragon.particleEntity != null)
                {
                    PlayerDragon.particleEntity.RemoveAllParticleSystems();
                    PlayerDragon.dragonSkeleton.RemoveBoneComponent(8, PlayerDragon.fireParticle);
                    PlayerDragon.dragonSkeleton = null;
                    PlayerDragon.fireParticle = null;
                    PlayerDragon.particleEntity = null;

                }
                initialized = false;
                return;
            }
            // Take-off below changes mainAgent.MountAgent. If the spawned mount's usage is
            // "dragonfly", the second branch also runs in this same call with initialized still
            // true, and it reuses these timers.
            if (mainAgent.MountAgent.Monster.MonsterUsage == "dragon")
            {
                                // DragonMountComponent is added only here, once per ground mount.
                                // Landing clears initialized, so the mount spawned then gets its
                                // own component.
                                if (!initialized)
                                {
                                    mainAgent.MountAgent.AddComponent(new DragonMountComponent(mainAgent.MountAgent));
                                    fireTimer = new Timer(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime, 0.5f);
                                    chargeTimer = new Timer(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime, 0.5f);
                                    initialized = true;
                                }
                if (Input.IsKeyPressed(InputKey.F) || Input.IsKeyPressed(InputKey.ControllerLBumper))
                {
                    // A fire that is still ramping down keeps particleEntity set, so a new press
                    // does nothing until amount has returned to 0.
                    if (!fireInProgress && particleEntity == null)
                    {
                        // The ray starts at the mount origin plus its up axis u and runs forward
                        // along f by 10 times the agent scale plus 0.5; at scale 1 that is f times
                        // 10.5. Any entity or terrain hit cancels the fire and shows a message.
                        Vec3 dragonHead = mainAgent.MountAgent.Frame.origin + mainAgent.MountAgent.Frame.rotation.u;
                        Vec3 endPoint = mainAgent.MountAgent.Frame.origin + mainAgent.MountAgent.Frame.rotation.u + mainAgent.MountAgent.Frame.rotation.f * (10 * mainAgent.MountAgent.AgentScale + 0.5f);
                        GameEntity hitEntity;
                        bool collision = Mission.Current.Scene.RayCastForClosestEntityOrTerrain(dragonHead, endPoint, out float distance, out hitEntity);
                        if (collision)
                        {
                            InformationManager.DisplayMessage(new InformationMessage("Blocked by Object or Terrain", Color.FromUint(4282569842U)));
                        }
                        else
                        {
                            fireInProgress = true;
                                            SoundEvent soundEvent= SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("dragonfire"), TaleWorlds.MountAndBlade.Mission.Current.Scene);
                                            soundEvent.SetEventMinMaxDistance(new Vec3(200, 200, 200));
                                            soundEvent.PlayInPosition(mainAgent.Position);
                            // The music segment plays at most once per behavior instance, because
                            // PlayedSound stays true after the first fire.
                            if (ROTSettings.DanysMusic && behavior.PlayedSound == false)
                            {
                                PsaiCore.Instance.StopMusic(true);
                                PsaiCore.Instance.PlaySegment(426);
                                behavior.PlayedSound = true;
                            }
                        }
                    }

                }
                if (fireInProgress)
                {
                    // The skeleton is fetched on each firing call, and the later detach uses
                    // whichever one was stored last.
                    dragonSkeleton = mainAgent.MountAgent.AgentVisuals.GetSkeleton();
                    // Animation and effect start only on the first firing call. The particle
                    // entity becomes a child of the mount's visuals, and the particle is bound to
                    // bone 8, only if creation returned a particle.
                    if (particleEntity == null)
                    {
                        mainAgent.MountAgent.SetActionChannel(0, ROTDragonMissionBehavior.fireActions[0]);

                        mainAgent.SetActionChannel(0, ROTDragonMissionBehavior.fireActions[0]);


                        particleEntity = GameEntity.CreateEmpty(scene, true);
                        MatrixFrame dragonPos = new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f, -1f));
                        dragonPos.Elevate(0f);
                        fireParticle = ParticleSystem.CreateParticleSystemAttachedToEntity("dragon_fire_air", particleEntity, ref dragonPos);
                        if (fireParticle != null)
                        {
                            mainAgent.MountAgent.AgentVisuals.AddChildEntity(particleEntity);
                            dragonSkeleton.AddComponentToBone(8, fireParticle);
                        }

                    }
                    ROTDragonMissionBehavior.DragonHeadMovement(mainAgent, true, true, amount);
                    amount += 0.01f;
                    if (amount > 1)
                        amount = 1;

                }
                else
                {
                    // After the fire ends, the head eases back by the same 0.01 step. The particle
                    // stays attached until amount is no longer positive; the next call then sets
                    // amount to exactly 0 and detaches the particle.
                    if (amount > 0)
                    {
                        ROTDragonMissionBehavior.DragonHeadMovement(mainAgent, true, true, amount);
                        amount -= 0.01f;

                    }
                    else
                    {
                        amount = 0;
                        if (fireParticle != null)
                        {
                            particleEntity.RemoveAllParticleSystems();
                            dragonSkeleton.RemoveBoneComponent(8, fireParticle);
                            mainAgent.MountAgent.AgentVisuals.RemoveChildEntity(particleEntity, 0);
                            particleEntity = null;
                            fireParticle=null;

                        }

                    }
                }
                // FireTick runs only while the blend is above 0.2, which is roughly 21 calls into
                // a ramp-up, and it keeps running during the ramp-down until the blend drops back
                // to 0.2. fireTimer spaces these calls 0.5 seconds apart.
                if (amount > 0.2f)
                {
                    if (fireTimer.Check(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime))
                    {
                        behavior.FireTick(mainAgent,particleEntity);
                    }

                }
                // Reaching the last fire action ends fireInProgress, and the ramp-down starts on
                // the next call.
                if (mainAgent.MountAgent.GetCurrentAction(0).Name == "act_fire_03")
                {
                    fireInProgress = false;
                }
                // ChargeTick runs on its own 0.5 second timer, whether or not the dragon is
                // firing.
                if (chargeTimer.Check(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime))
                {
                    behavior.ChargeTick(mainAgent, false);
                }
                if (Input.IsKeyPressed(InputKey.NumpadPlus) || Input.IsKeyPressed(InputKey.Comma) || Input.IsKeyPressed(InputKey.ControllerRDown))
                {
                    {
                        // Take-off is allowed only when no fire is running and the blend has fully
                        // returned to 0.
                        if(!fireInProgress && amount <= 0)
                        {
                            BasicCharacterObject basicCharacterObject = Game.Current.ObjectManager.GetObject<BasicCharacterObject>("main_hero");
                            MatrixFrame frame = mainAgent.AgentVisuals.GetFrame();
                            Vec2 baseDirection = frame.rotation.f.AsVec2;
                            baseDirection = baseDirection.Normalized();
                            // The flight item id is the hero's horse item id with "2" appended, so
                            // "x" becomes "x2"; an id that already ends in "2" is kept as it is.
                            string mountString = basicCharacterObject.Equipment.Horse.Item.StringId;
                            if (!mountString.EndsWith("2"))
                            {
                                mountString = $"{mountString}2";
                            }
                            Equipment equipment = basicCharacterObject.Equipment.Clone(false);
                            ItemObject horse = Game.Current.ObjectManager.GetObject<ItemObject>(mountString);
                            EquipmentElement mountElement = new EquipmentElement(horse, null, null, false);
                            EquipmentElement harnessElement = new EquipmentElement(null, null, null, false);
                            equipment.AddEquipmentToSlotWithoutAgent(EquipmentIndex.Horse, mountElement);
                            Agent oldAgent = mainAgent.MountAgent;
                            // The replacement spawns where the old mount stands, facing the
                            // rider's visual forward direction flattened to the ground plane and
                            // normalized.
                            Agent newAgent = currentMission.SpawnMonster(mountElement, harnessElement, oldAgent.Position, baseDirection);
                            // The rider is put on the new mount first, and only then does the old
                            // mount fade out.
                            ChangePlayerMount(newAgent);
                            oldAgent.FadeOut(false, false);
                            Agent.Main.SetActionChannel(0, ROTDragonMissionBehavior.fireActions[1], false, 0U, 0f, 1f, 0f, 0f, 0f, false, 0f, 0, true);
                            Agent.Main.MountAgent.SetActionChannel(0, ROTDragonMissionBehavior.fireActions[1], false, 0U, 0f, 1f, 0f, 0f, 0f, false, 0f, 0, true);
                            GameEntity mountEntity = currentMission.MainAgent.MountAgent.AgentVisuals.GetEntity();
                            MatrixFrame animFrame = mountEntity.GetFrame();
                            // Seeds height from the new mount entity's z.
                            height = animFrame.origin.z;
                        }
                    }
                    
                    

                }
            }
            // Flight form. Only the timers are created here, and no DragonMountComponent is added
            // to this mount.
            if (mainAgent.MountAgent.Monster.MonsterUsage == "dragonfly")
            {
                if (!initialized)
                {
                    fireTimer = new Timer(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime, 0.5f);
                    chargeTimer = new Timer(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime, 0.5f);
                    initialized = true;
                }
                // While the rider's action name starts with "act_flight", or when no action or
                // name is available, the floor rises by 0.02 per call, which is about 1 unit every
                // 50 calls.
                if (mainAgent.GetCurrentAction(0)?.Name?.StartsWith("act_flight") ?? true)
                {
                    height += 0.02f;
                }
                
                if (!fireInProgress)
                {
                    // Air fire needs only F. There is no raycast and no blend ramp here.
                    if (Input.IsKeyPressed(InputKey.F))
                        {
                            fireInProgress = true;
                            dragonSkeleton = mainAgent.MountAgent.AgentVisuals.GetSkeleton();
                            if (particleEntity == null)
                            {
                                // Caps one air fire at 3 seconds.
                                fireAirTimer = new Timer(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime, 3f, false);
                                particleEntity = GameEntity.CreateEmpty(scene, true);
                                MatrixFrame dragonPos = new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f, -1f));
                                dragonPos.Elevate(0f);
                                fireParticle = ParticleSystem.CreateParticleSystemAttachedToEntity("dragon_fire_air", particleEntity, ref dragonPos);
                                if (fireParticle != null)
                                {
                                    mainAgent.MountAgent.AgentVisuals.AddChildEntity(particleEntity);
                                    dragonSkeleton.AddComponentToBone(8, fireParticle);
                                }
                                SoundEvent soundEvent = SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("dragonfire"), TaleWorlds.MountAndBlade.Mission.Current.Scene);
                                soundEvent.SetEventMinMaxDistance(new Vec3(200, 200, 200));
                                soundEvent.PlayInPosition(mainAgent.Position);
                                if (ROTSettings.DanysMusic && behavior.PlayedSound == false)
                                {
                                    PsaiCore.Instance.StopMusic(true);
                                    PsaiCore.Instance.PlaySegment(426);
                                    behavior.PlayedSound = true;
                                }
                            }
                        }
                   
                }
                else
                {
                    if (fireTimer.Check(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime))
                    {
                        behavior.FireTick(mainAgent, particleEntity);
                    }
                    ROTDragonMissionBehavior.DragonHeadMovement(mainAgent, true, false, flight: true);
                    // When the 3 seconds pass, the fire ends and its particle, if any, is
                    // detached. amount is also reset, so a later ground fire starts from 0.
                    if (fireAirTimer.Check(TaleWorlds.MountAndBlade.Mission.Current.CurrentTime))
                    {
                        fireInProgress = false;
                        if (fireParticle != null)
                        {
                            particleEntity.RemoveAllParticleSystems();
                            dragonSkeleton.RemoveBoneComponent(8, fireParticle);
                            mainAgent.MountAgent.AgentVisuals.RemoveChildEntity(particleEntity, 0);
                            particleEntity = null;
                            fireParticle = null;
                            amount = 0;

                        }
                    }
                }
                
                // The first flight call pins the floor and the rider to the mount's current z;
                // later calls take the else branch.
                if (!dragonRepositionFlight)
                {
                    GameEntity mountEntity = mainAgent.MountAgent.AgentVisuals.GetEntity();
                    MatrixFrame animFrame = mountEntity.GetFrame();
                    height = animFrame.origin.z;
                    dragonFakeFloor=GameEntity.Instantiate(scene, "dragon_plane", animFrame);
                    Vec3 fakeFloorPos = mainAgent.Position;
                    fakeFloorPos.z = height;
                    mainAgent.TeleportToPosition(fakeFloorPos);
                    dragonRepositionFlight=true;
                }
                else
                {
                    // Each call removes the previous floor and places a new one at the mount's
                    // current horizontal frame, with z set to height. The floor therefore follows
                    // the mount sideways, while height alone sets its level.
                    dragonFakeFloor.Remove(0);
                    GameEntity mountEntity = mainAgent.MountAgent.AgentVisuals.GetEntity();
                    MatrixFrame animFrame = mountEntity.GetFrame();
                    animFrame.origin.z = height;
                    dragonFakeFloor = GameEntity.Instantiate(scene, "dragon_plane", animFrame);
                    // Holding Space, or pressing the controller button, steers height by pitch.
                    // Without this input, height changes only through the flight-action rise.
                    if ((Input.IsKeyDown(InputKey.Space) || Input.IsKeyPressed(InputKey.ControllerRDown)))
                    {
                        Vec3 lookDir = mainAgent.LookDirection;
                        lookDir.Normalize();
                        float seaLvl=scene.GetTerrainHeight(animFrame.origin.AsVec2);
                        // With a normalized look direction, z below -0.5 means looking more than
                        // 30 degrees downward. The floor then descends by 0.1 per call, and once
                        // height is at or below the terrain it is set to the terrain height read
                        // into seaLvl.
                        if (lookDir.z < -0.5f)
                        {
                            if (height > seaLvl)
                            {
                                height -= 0.1f;
                            }
                            else
                            {
                                height = seaLvl;
                            }
                            
                        }
                        else
                        {
                            if (height < 4500f)
                            {
                                // The climb scales with pitch: z = -0.5 gives 0, level (z = 0)
                                // gives 0.05, and straight up gives 0.15 per call. Climbing stops
                                // once height reaches 4500, though the last step can pass it by up
                                // to 0.15.
                                height+=0.1f* (lookDir.z+0.5f);
                            }
                        }
                        // Landing happens when height is at or below the terrain height under the
                        // mount, for example right after the clamp in the descent branch.
                        if (height <= seaLvl)
                        {
                            // Any air fire is cut off first, so nothing stays attached to the
                            // mount that is about to fade out.
                            if (fireParticle != null)
                            {
                                particleEntity.RemoveAllParticleSystems();
                                dragonSkeleton.RemoveBoneComponent(8, fireParticle);
                                mainAgent.MountAgent.AgentVisuals.RemoveChildEntity(particleEntity, 0);
                                particleEntity = null;
                                fireParticle = null;
                                fireInProgress = false;
                                amount = 0;
                                fireAirTimer = null;

                            }
                            BasicCharacterObject basicCharacterObject = Game.Current.ObjectManager.GetObject<BasicCharacterObject>("main_hero");
                            MatrixFrame frame = mainAgent.AgentVisuals.GetFrame();
                            Vec2 baseDirection = frame.rotation.f.AsVec2;
                            baseDirection = baseDirection.Normalized();
                            // The ground item id drops one trailing "2", so "x2" becomes "x"; an
                            // id without the "2" is used as it is.
                            string mountString = basicCharacterObject.Equipment.Horse.Item.StringId;
                            if (mountString.EndsWith("2"))
                            {
                                mountString = mountString.Substring(0, mountString.Length - 1);
                            }
                            Equipment equipment = basicCharacterObject.Equipment.Clone(false);
                            ItemObject horse = Game.Current.ObjectManager.GetObject<ItemObject>(mountString);
                            EquipmentElement mountElement = new EquipmentElement(horse, null, null, false);
                            EquipmentElement harnessElement = new EquipmentElement(null, null, null, false);
                            equipment.AddEquipmentToSlotWithoutAgent(EquipmentIndex.Horse, mountElement);
                            Agent oldAgent = mainAgent.MountAgent;
                            Agent newAgent = currentMission.SpawnMonster(mountElement, harnessElement, oldAgent.Position, baseDirection);
                            ChangePlayerMount(newAgent);
                            oldAgent.FadeOut(false, false);
                            mainAgent.SetActionChannel(0, ROTDragonMissionBehavior.fireActions[2], false, 0U, 0f, 1f, 0f, 0f, 0f, false, 0f, 0, true);
                            mainAgent.MountAgent.SetActionChannel(0, ROTDragonMissionBehavior.fireActions[2], false, 0U, 0f, 1f, 0f, 0f, 0f, false, 0f, 0, true);
                            // The floor and flags are cleared so that the next take-off builds a
                            // new floor and the new ground mount gets its component.
                            dragonFakeFloor.Remove(0);
                            dragonFakeFloor = null;
                            dragonRepositionFlight = false;
                            initialized = false;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Puts the player on newMount by invoking the non-public SetMountAgent method through
        /// reflection: first with null when a mount exists, then with newMount. It then refreshes
        /// the agent's stats and raises the mounted-state callback. It does nothing when either
        /// agent is null, and any exception, including one from a failed method lookup, is printed
        /// and swallowed.
        /// </summary>
        public static void ChangePlayerMount(Agent newMount)
        {
            if (Agent.Main == null || newMount == null) return;

            try
            {
                // Clear previous mount if it exists
                var oldMount = Agent.Main.MountAgent;
                if (oldMount != null)
                {
                    var setMount = typeof(Agent).GetMethod("SetMountAgent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    setMount.Invoke(Agent.Main, new object[] { null });
                }

                // Set new mount
                var setMountMethod = typeof(Agent).GetMethod("SetMountAgent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                setMountMethod.Invoke(Agent.Main, new object[] { newMount });

                // Stats are recomputed after the swap so that values depending on the mount
                // reflect the new one.
                Agent.Main.UpdateAgentStats();
                Agent.Main.OnAgentMountedStateChanged?.Invoke();
            }
            catch (Exception ex)
            {
                Debug.Print("Mount change failed: " + ex.Message);
            }
        }
    }
    /// <summary>
    /// Mission object that attaches a dynamic navmesh to its entity when it is initialized.
    /// </summary>
    public class DragonFloor : MissionObject
    {
        protected override void OnInit()
        {
            base.OnInit();
            base.AttachDynamicNavmeshToEntity();

        }
    }
}
