/*
 * Drives dragon behaviour inside a mission and supplies the hit logic for dragon fire and charges.
 * Each mission tick passes this instance to the AI and player dragon ticks. After deployment,
 * every dragon or dragonfly mount gets the configured health. At mission end the static state of
 * both dragon classes is cleared and their initialized flags are set false. DragonHeadMovement
 * poses bones of the mount skeleton, and FireTick reads bone 8 from that pose to aim its nine ray
 * casts and its 36 damage steps. ChargeTick hits enemy mounts and knocks enemy foot soldiers
 * inside a sphere ahead of the charging agent.
 */
using HarmonyLib;
using ROT.Dragon;
using ROT.Misc;
using System;
using System.Linq;
using Helpers;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
    /// <summary>
    /// Holds almost no state of its own: the dragon state it resets lives in static members of
    /// AIDragon and PlayerDragon, which persist across missions unless cleared here.
    /// </summary>
    public class ROTDragonMissionBehavior : MissionLogic
    {
        /// <summary>
        /// Starts false for each behavior instance; both dragon Tick calls receive this instance,
        /// so code in the same assembly can read or set it.
        /// </summary>
        internal bool PlayedSound = false;

        /// <summary>
        /// AI dragons tick whenever AIDragon is initialized, even with no player agent, while the
        /// player dragon tick is reached only after the main agent check passes.
        /// </summary>
        public override void OnMissionTick(float dt)
        {
            Game game = Game.Current;
            // Any game state other than Running ends the tick before the mission or scene is
            // touched.
            if (game == null || game.CurrentState != Game.State.Running) return;
            
            Mission mission = Mission.Current;
            if (mission == null) return;
            
            Scene scene = mission.Scene;
            if (scene == null) return;

            // AIDragon.Initialize is called in OnDeploymentFinished and the flag is cleared in
            // OnEndMissionInternal.
            if (AIDragon.initialized)
            {
                AIDragon.Tick(this, mission, scene);
            }

            Agent mainAgent = mission.MainAgent;
            // Without a main agent the player dragon is not ticked; AI dragons have already ticked
            // above.
            if (mainAgent == null) return;
            
            PlayerDragon.Tick(this, mission, mainAgent, scene);
        }


        /// <summary>
        /// The base call runs first, then each dragon class is reset only if its initialized flag
        /// is set, so a class never set up is left untouched.
        /// </summary>
        public override void OnEndMissionInternal()
        {
            base.OnEndMissionInternal();

            if (AIDragon.initialized)
            {
                // Timers are dropped and every per-dragon collection is emptied, so no entry from
                // this mission carries into the next one.
                AIDragon.fireTimer = null;
                AIDragon.chargeTimer = null;
                AIDragon.list.Clear();
                AIDragon.canFire.Clear();
                AIDragon.fireStartTimer.Clear();
                AIDragon.fireInProgress.Clear();
                AIDragon.particleEntity.Clear();
                AIDragon.fireParticle.Clear();
                AIDragon.amount.Clear();
                // Clearing the flag means AIDragon.Tick is skipped in later ticks until
                // initialization runs again.
                AIDragon.initialized = false;
            }
            if (PlayerDragon.initialized)
            {
                PlayerDragon.fireTimer = null;
                PlayerDragon.chargeTimer = null;
                PlayerDragon.fireAirTimer = null;
                PlayerDragon.amount = 0f;
                PlayerDragon.fireInProgress = false;
                PlayerDragon.particleEntity = null;
                PlayerDragon.fireParticle = null;
                // Dropping the skeleton reference keeps the next mission from using a skeleton
                // belonging to this mission's mount.
                PlayerDragon.dragonSkeleton = null;
                PlayerDragon.dragonRepositionFlight = false;
                PlayerDragon.height = 1f;
                PlayerDragon.initialized = false;
            }
        }

        public override void OnDeploymentFinished()
        {
            base.OnDeploymentFinished();

            // AIDragon.Initialize is called once here, before the health loop.
            AIDragon.Initialize();
            // ToList takes a snapshot of the agent list before iterating.
            foreach (Agent agent in Mission.Current.Agents.ToList())
            {
                // Skips any agent without a mount, monster or monster usage, and any mount whose
                // usage is neither "dragon" nor "dragonfly"; && binds tighter than ||, so the two
                // inequality tests form one clause.
                if (agent.MountAgent?.Monster?.MonsterUsage == null || agent.MountAgent.Monster.MonsterUsage != "dragon" && agent.MountAgent.Monster.MonsterUsage != "dragonfly") continue;
                // Limit, base limit and current health all get the same value, so each dragon
                // mount starts at full health under the new limit.
                agent.MountAgent.HealthLimit = ROTSettings.DragonHealth;
                agent.MountAgent.BaseHealthLimit = ROTSettings.DragonHealth;
                agent.MountAgent.Health = ROTSettings.DragonHealth;
            }
        }

        /// <summary>
        /// Eleven cached actions; FireTick only plays indices 5 to 7, the three act_fire_death
        /// entries, through random.Next(5, 11) and its &lt; 8 test.
        /// </summary>
        public static readonly ActionIndexCache[] fireActions =
        {
            ActionIndexCache.Create("act_fire_01"),
            ActionIndexCache.Create("act_flight_01"),
            ActionIndexCache.Create("act_flight_02"),
            ActionIndexCache.Create("act_fire_02"),
            ActionIndexCache.Create("act_fire_03"),
            ActionIndexCache.Create("act_fire_death_01"),
            ActionIndexCache.Create("act_fire_death_02"),
            ActionIndexCache.Create("act_fire_death_03"),
            ActionIndexCache.Create("act_fire_04"),
            ActionIndexCache.Create("act_fire_05"),
            ActionIndexCache.Create("act_dragon_strike_front")
        };

        /// <summary>
        /// Poses the bones of the agent's mount skeleton: bone 0 is rewritten from its own entitial
        /// frame, then bones 8 and 7 (and 9 in flight) get new local frames whose forward vectors
        /// are slerped toward a target by amount, where 0 keeps the start direction and 1 reaches
        /// the target. With rotation false each bone gets its unrotated frame. agent.MountAgent
        /// must be non-null.
        /// </summary>
        static public void DragonHeadMovement(Agent agent, bool rotation, bool limit, float amount = 1f, bool flight = false)
        {
            Skeleton dragonSkeleton = agent.MountAgent.AgentVisuals.GetSkeleton();

            // Both frames hold the same value, forward (0, 1, 0.9) after the next lines, so using
            // either one as the slerp start gives the same result.
            MatrixFrame headMatrix = new MatrixFrame(Mat3.Identity, new Vec3(0f, 1f, 0f, -1f));
            MatrixFrame jawMatrix = new MatrixFrame(Mat3.Identity, new Vec3(0f, 1f, 0f, -1f));
            headMatrix.rotation.f.z += 0.9f;
            jawMatrix.rotation.f.z += 0.9f;

            // Bone 0's entitial frame becomes its local frame and all entitial frames are
            // recomputed before the head bones change.
            MatrixFrame neckBone5Frame = dragonSkeleton.GetBoneEntitialFrame(0);
            dragonSkeleton.SetBoneLocalFrame(0, neckBone5Frame);
            dragonSkeleton.UpdateEntitialFramesFromLocalFrames();

            // Ground pose: bones 8 and 7 turn toward where the rider's head bone points.
            if (!flight)
            {
                // Read from the rider's skeleton, not the mount's; z is raised by 0.2 and x
                // doubled before normalizing, so rider forward (0.3, 0.95, 0) becomes (0.6, 0.95,
                // 0.2) before normalization.
                MatrixFrame partnerHeadMatrix =
                    agent.AgentVisuals.GetEntity().Skeleton.GetBoneEntitialFrameWithName("head");
                partnerHeadMatrix.rotation.f.z += 0.2f;
                partnerHeadMatrix.rotation.f.x = partnerHeadMatrix.rotation.f.x * 2;
                partnerHeadMatrix.rotation.f.Normalize();

                MatrixFrame lJaw = new MatrixFrame(Mat3.Identity, new Vec3(0f, 1f, 0f, -1f));
                if (rotation)
                {
                    lJaw.rotation.f = Vec3.Slerp(headMatrix.rotation.f, partnerHeadMatrix.rotation.f, amount);
                    // Limit pins y back to the start value 1 before normalizing, so only x and z
                    // follow the rider.
                    if (limit)
                    {
                        lJaw.rotation.f.y = headMatrix.rotation.f.y;
                        lJaw.rotation.f.Normalize();
                    }
                }

                // Bone 8 gets this frame whether or not rotation is on; FireTick later reads bone
                // 8's entitial frame to aim the flame.
                dragonSkeleton.SetBoneLocalFrame(8, lJaw);


                MatrixFrame lHead = new MatrixFrame(Mat3.Identity, new Vec3(0f, 1f, 0f, -1f));
                if (rotation)
                {
                    lHead.rotation.f = Vec3.Slerp(jawMatrix.rotation.f, partnerHeadMatrix.rotation.f, amount);
                    // Here y and z are pinned to 1 and 0.9, so only x follows the rider: with a
                    // slerped x of 0.5 the result is (0.5, 1, 0.9) normalized.
                    if (limit)
                    {
                        lHead.rotation.f.z = jawMatrix.rotation.f.z;
                        lHead.rotation.f.y = jawMatrix.rotation.f.y;
                        if (lHead.rotation.f.z < 0)
                        {
                            lHead.rotation.f.z = 0;
                        }

                        lHead.rotation.f.Normalize();
                    }
                }

                dragonSkeleton.SetBoneLocalFrame(7, lHead);
            }
            else
            {
                // Flight pose: matrixFrame_a, tipped -0.4 rad about its side axis, is the target
                // that the jaw and head bones slerp toward.
                var matrixFrame_a = new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f, -1f));
                matrixFrame_a.rotation.RotateAboutSide(-0.4f);


                // Bone 9 starts turned 3.142 rad about forward and tilted 0.3 rad; with rotation
                // its forward slerps toward a copy tilted a further 0.8 rad. Only the forward
                // vector is replaced, and side and up keep the unslerped values.
                MatrixFrame matrixFrame =
                    new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f, -1f));
                matrixFrame.rotation.RotateAboutForward(3.142f);
                matrixFrame.rotation.RotateAboutSide(0.3f);
                if (rotation)
                {
                    var matrixFrame_main =
                        new MatrixFrame(matrixFrame.rotation, new Vec3(0f, 0f, 0f, -1f));
                    matrixFrame_main.rotation.RotateAboutSide(0.8f);
                    matrixFrame.rotation.f = Vec3.Slerp(matrixFrame.rotation.f, matrixFrame_main.rotation.f, amount);
                }

                dragonSkeleton.SetBoneLocalFrame(9, matrixFrame);


                var lJaw = new MatrixFrame(Mat3.Identity, new Vec3(0f, 1f, 0f, -1f));
                if (rotation)
                {
                    lJaw.rotation.f = Vec3.Slerp(headMatrix.rotation.f, matrixFrame_a.rotation.f, amount);
                }

                dragonSkeleton.SetBoneLocalFrame(8, lJaw);


                var lHead = new MatrixFrame(Mat3.Identity, new Vec3(0f, 1f, 0f, -1f));
                if (rotation)
                {
                    lHead.rotation.f = Vec3.Slerp(jawMatrix.rotation.f, matrixFrame_a.rotation.f, amount);
                }

                dragonSkeleton.SetBoneLocalFrame(7, lHead);
            }

            // Recomputing entitial frames after all local changes makes the new pose visible to
            // GetBoneEntitialFrame, which FireTick uses for bone 8.
            dragonSkeleton.UpdateEntitialFramesFromLocalFrames();
        }

        /// <summary>
        /// Applies one pass of charge contact: every agent whose team is null or on another side
        /// from currentAgent is tested against a 6 m sphere centred 3 m ahead of it. Mounts with an
        /// enemy rider take a damaging blow; unmounted humans take a 1-point knock blow only when
        /// humanDamage is true. currentAgent.Team must be set, since its Side is read for each
        /// candidate.
        /// </summary>
        public void ChargeTick(Agent currentAgent, bool humanDamage)
        {
            float radius = 6f;
            // Example: an agent at (0,0,0) with forward (0,1,0) gives a centre of (0,3,0), so a
            // point at (0,8,0) is 5 m away and inside the radius.
            Vec3 center = currentAgent.Position + currentAgent.Frame.rotation.f * 3f;
            // A time-seeded Random created per call supplies the 50/50 knockdown choice below.
            Random random = new Random();

            foreach (var target in Mission.Current.Agents
                         .Where(a => a.Team == null ||
                                     (a.Team != null && a.Team.Side != currentAgent.Team.Side)).ToList())
            {
                // Non-human agents are checked as mounts: only those with a rider of another side
                // count, and dragon and dragonfly mounts are excluded, so a charge never damages
                // another dragon.
                if (!target.IsHuman)
                {
                    if (target.RiderAgent != null && target.RiderAgent.Team.Side != currentAgent.Team.Side &&
                        target.Monster.MonsterUsage != "dragonfly" && target.Monster.MonsterUsage != "dragon")
                    {
                        // Squared distance against squared radius avoids a square root: with 36
                        // here, a target 5 m away (25) is hit and one 7 m away (49) is not.
                        float d1 = (center.x - target.Position.x) * (center.x - target.Position.x) +
                                   (center.y - target.Position.y) * (center.y - target.Position.y) +
                                   (center.z - target.Position.z) * (center.z - target.Position.z);

                        float r2 = radius * radius;

                        if (d1 <= r2)
                        {
                            Blow b = new Blow(currentAgent.Index);

                            // Pierce with chance LethalDragonDamage, else Blunt: at 0.3 about
                            // three hits in ten are Pierce.
                            b.DamageType = MBRandom.RandomFloat <= ROTSettings.LethalDragonDamage
                                ? DamageTypes.Pierce
                                : DamageTypes.Blunt;

                            // The blow is credited to the charging agent, aimed at the head-look
                            // bone at eye height, with magnitude and inflicted damage both
                            // DragonDamageScaling; the collision data repeats StrikeAgent on the
                            // head.
                            b.BoneIndex = target.Monster.HeadLookDirectionBoneIndex;
                            b.GlobalPosition = target.Position;
                            b.GlobalPosition.z = b.GlobalPosition.z + target.GetEyeGlobalHeight();
                            b.BaseMagnitude = ROTSettings.DragonDamageScaling;
                            b.InflictedDamage = ROTSettings.DragonDamageScaling;
                            b.WeaponRecord.FillAsMeleeBlow(null, null);
                            b.SwingDirection = target.LookDirection;
                            AttackCollisionData attackCollisionData =
                                AttackCollisionData.GetAttackCollisionDataForDebugPurpose(
                                    false, false, false, true, false, false,
                                    false, false, false, false, false, false,
                                    CombatCollisionResult.StrikeAgent, -1, 0, 2,
                                    b.BoneIndex, BoneBodyPartType.Head, -1, Agent.UsageDirection.AttackLeft, -1,
                                    CombatHitResultFlags.NormalHit, 0.5f, 1f, 0f, 0f, 0f, 0f,
                                    0f, 0f, Vec3.Up, b.Direction,
                                    b.GlobalPosition, Vec3.Zero, Vec3.Zero,
                                    target.Velocity,
                                    Vec3.Up);
                            target.RegisterBlow(b, ref attackCollisionData);
                        }
                    }
                }
                else
                {
                    // Humans are affected only when the caller asks for it, and mounted riders and
                    // same-side humans are skipped.
                    if (!humanDamage) continue;
                    if (target.MountAgent != null || target.Team.Side == currentAgent.Team.Side)
                        continue;


                    float d1 = (center.x - target.Position.x) * (center.x - target.Position.x) +
                               (center.y - target.Position.y) * (center.y - target.Position.y) +
                               (center.z - target.Position.z) * (center.z - target.Position.z);

                    float r2 = radius * radius;

                    if (d1 <= r2)
                    {
                        // This blow is credited to the target itself, has an invalid damage type,
                        // 0.001 magnitude and 1 inflicted point, and carries a knock flag.
                        Blow b = new Blow(target.Index);
                        b.DamageType = DamageTypes.Invalid;
                        b.BoneIndex = target.Monster.HeadLookDirectionBoneIndex;
                        b.GlobalPosition = target.Position;
                        b.GlobalPosition.z = b.GlobalPosition.z + target.GetEyeGlobalHeight();
                        b.BaseMagnitude = 0.001f;
                        b.InflictedDamage = 1;
                        b.SwingDirection = target.LookDirection;

                        // random.Next(0, 2) returns 0 or 1: 0 knocks down, 1 knocks back, an even
                        // split.
                        if (random.Next(0, 2) == 0)
                        {
                            b.BlowFlag = BlowFlags.KnockDown;
                        }
                        else
                        {
                            b.BlowFlag = BlowFlags.KnockBack;
                        }

                        AttackCollisionData attackCollisionData =
                            AttackCollisionData.GetAttackCollisionDataForDebugPurpose(
                                false, false, false, true, false, false,
                                false, false, false, false, false, false,
                                CombatCollisionResult.None, -1, 0, 2,
                                b.BoneIndex, BoneBodyPartType.Abdomen, -1, Agent.UsageDirection.None, -1,
                                CombatHitResultFlags.NormalHit, 0.5f, 1f, 0f, 0f, 0f, 0f,
                                1f, 0f, Vec3.Up, b.Direction,
                                b.GlobalPosition, Vec3.Zero, Vec3.Zero,
                                target.Velocity,
                                Vec3.Up);
                        target.RegisterBlow(b, ref attackCollisionData);
                    }
                }
            }
            
        }

        /// <summary>
        /// Applies one tick of flame from a mounted agent: builds a flame frame from the particle
        /// entity and bone 8 of the mount, casts a 3 by 3 grid of rays that hits destructible
        /// objects and bounds the flame, then damages agents in 3-unit spheres stepped along the
        /// flame. mainAgent needs a mount and a team, and particleEntity must be non-null.
        /// </summary>
        public void FireTick(Agent mainAgent, GameEntity particleEntity)
        {
            float fireRadius = 3f;
            float fireLength = 1f;
            int raycastAmount = 36;

            MatrixFrame fireFrame = particleEntity.GetGlobalFrame();

            // Bone 8 is the bone DragonHeadMovement poses with lJaw; its forward x and z steer the
            // flame.
            var dragonHead = mainAgent.MountAgent.AgentVisuals.GetSkeleton().GetBoneEntitialFrame(8);

            // The origin moves 6 along forward and up by twice the mount's scale, so a mount at
            // scale 1.5 lifts it by 3.
            fireFrame.origin += fireFrame.rotation.f * 6;
            fireFrame.origin += fireFrame.rotation.u * 2 * mainAgent.MountAgent.AgentScale;

            // Forward is turned about Z by minus bone 8's forward x, then the whole frame rotates
            // about (1, 0, 0) by bone 8's forward z.
            fireFrame.rotation.f.RotateAboutZ(-dragonHead.rotation.f.x);
            fireFrame.Rotate(dragonHead.rotation.f.z, new Vec3(1f, 0f, 0f, -1f));

            // Nine rays in a 3 by 3 grid; (i - 1) and (j - 1) give offsets -1, 0 and 1 along up
            // and side.
            int raysSquared = 3;
            float closestDistance = 0;
            bool hitTerrain = true;
            float offsetBetweenRaysLarge = 0.85f;
            float offsetBetweenRaysSmall = 0.7f;
            for (int i = 0; i < raysSquared; i++)
            {
                for (int j = 0; j < raysSquared; j++)
                {
                    // Corner rays use 0.7 spacing instead of 0.85, pulling the four corners
                    // inward; i = 0, j = 2 starts at -0.7 up and +0.7 side.
                    bool edgeRays = false;
                    edgeRays = (i == 0 && j == 0) || (i == 0 && j == 2) || (i == 2 && j == 0) || (i == 2 && j == 2);

                    float offsetBetweenRaysY = offsetBetweenRaysLarge;
                    float offsetBetweenRaysZ = offsetBetweenRaysLarge;
                    if (edgeRays)
                    {
                        offsetBetweenRaysY = offsetBetweenRaysSmall;
                        offsetBetweenRaysZ = offsetBetweenRaysSmall;
                    }

                    Vec3 raySpace = fireFrame.rotation.u * (i - 1) * offsetBetweenRaysY +
                                    fireFrame.rotation.s * (j - 1) * offsetBetweenRaysZ;
                    Vec3 begin = fireFrame.origin + raySpace;
                    // Each ray runs fireLength times raycastAmount, 36 units, along the flame's
                    // forward.
                    Vec3 end = fireFrame.origin + fireFrame.rotation.f * fireLength * raycastAmount + raySpace;
                    bool hasHit = Mission.Current.Scene.RayCastForClosestEntityOrTerrain(
                        begin,
                        end,
                        out var t, out var entity, 0.01f,
                        BodyFlags.OnlyCollideWithRaycast);
                    if (hasHit)
                    {
                        // Despite its name, closestDistance keeps the largest hit distance among
                        // the rays that hit.
                        if (closestDistance < t)
                        {
                            closestDistance = t;
                        }

                        // Only entities whose parent carries a DestructableComponent are hit, with
                        // 9999 damage from a MissionWeapon built from the ballista_projectile
                        // item's id.
                        if (entity != null)
                        {
                            if (entity.Parent != null && entity.Parent.HasScriptOfType<DestructableComponent>())
                            {
                                DestructableComponent destructibleObject =
                                    entity.Parent.GetFirstScriptOfType<DestructableComponent>();

                                int weaponKind = (int)Game.Current.ObjectManager.GetObject<ItemObject>("ballista_projectile")
                                    .Id.InternalValue;

                                MissionWeapon fakeItem =
                                    new MissionWeapon(ItemObject.GetItemFromWeaponKind(weaponKind), null, null);
                                destructibleObject.TriggerOnHit(mainAgent, 9999, entity.GetFrame().origin,
                                    entity.GetFrame().rotation.f, ref fakeItem);
                            }
                        }
                    }
                    else
                    {
                        // A single miss clears hitTerrain, so the step loop below is cut short
                        // only when all nine rays hit something.
                        hitTerrain = false;
                    }
                }
            }

            // With FriendlyFire every agent is a candidate, mainAgent and its mount included;
            // otherwise an agent qualifies when its team is null or hostile and its rider, if any,
            // has no team or a hostile one.
            foreach (var target in Mission.Current.Agents.Where(a =>
                         ROTSettings.FriendlyFire || ((a.Team == null ||
                                                       a.Team.Side !=
                                                       mainAgent.Team.Side) &&
                                                      (a.RiderAgent?.Team == null ||
                                                       a.RiderAgent.Team.Side !=
                                                       mainAgent.Team.Side))).ToList())
            {
                float d1 = (fireFrame.origin.x - target.Position.x) * (fireFrame.origin.x - target.Position.x) +
                           (fireFrame.origin.y - target.Position.y) * (fireFrame.origin.y - target.Position.y) +
                           (fireFrame.origin.z - target.Position.z) * (fireFrame.origin.z - target.Position.z);

                // 1301 is just above 36² = 1296, so agents farther than about 36.07 from the flame
                // origin are skipped before the step loop.
                float l2 = 1301;

                if (d1 > l2)
                {
                    continue;
                }

                int i = 1;

                // Already-dead agents are skipped so they take no further blows.
                if (target.Health <= 0)
                {
                    continue;
                }


                // Samples the flame at 1-metre steps (i = 1..36). A target inside several step
                // spheres is hit once per step until it dies, so close targets can take up to about
                // five blows in one tick.
                while (i <= raycastAmount)
                {
                    // When all rays hit, stepping stops once i exceeds the farthest hit distance
                    // minus one step length: with a farthest hit of 10 and step length 1, steps 1
                    // to 9 run and step 10 breaks.
                    if (hitTerrain && closestDistance - (fireFrame.rotation.f * fireLength).Length < i * fireLength)
                    {
                        break;
                    }


                    // Centre of step i lies i steps along forward from the flame origin, and each
                    // step tests a sphere of radius 3 (9 squared).
                    Vec3 raySpace = (fireFrame.origin + fireFrame.rotation.f * fireLength * i);

                    float d2 = (raySpace.x - target.Position.x) * (raySpace.x - target.Position.x) +
                               (raySpace.y - target.Position.y) * (raySpace.y - target.Position.y) +
                               (raySpace.z - target.Position.z) * (raySpace.z - target.Position.z);

                    float r2 = fireRadius * fireRadius;

                    if (d2 <= r2)
                    {
                        Blow b = new Blow(mainAgent.Index);

                        b.DamageType = MBRandom.RandomFloat <= ROTSettings.LethalDragonDamage
                            ? DamageTypes.Pierce
                            : DamageTypes.Blunt;

                        b.BoneIndex = target.Monster.HeadLookDirectionBoneIndex;
                        b.GlobalPosition = target.Position;
                        b.GlobalPosition.z = b.GlobalPosition.z + target.GetEyeGlobalHeight();
                        b.BaseMagnitude = ROTSettings.DragonDamageScaling;
                        b.InflictedDamage = ROTSettings.DragonDamageScaling;

                        // Dragon and dragonfly targets take a tenth: scaling 25 gives magnitude
                        // 2.5 and, after the int cast truncates, 2 inflicted.
                        if (target.Monster.MonsterUsage == "dragonfly" || target.Monster.MonsterUsage == "dragon")
                        {
                            b.BaseMagnitude = ROTSettings.DragonDamageScaling / 10f;
                            b.InflictedDamage = (int) (ROTSettings.DragonDamageScaling / 10f);
                        }

                        b.WeaponRecord.FillAsMeleeBlow(null, null);
                        b.SwingDirection = target.LookDirection;
                        AttackCollisionData attackCollisionData =
                            AttackCollisionData.GetAttackCollisionDataForDebugPurpose(
                                false, false, false, true, false, false,
                                false, false, false, false, false, false,
                                CombatCollisionResult.StrikeAgent, -1, 0, 2,
                                b.BoneIndex, BoneBodyPartType.Head, -1, Agent.UsageDirection.AttackLeft, -1,
                                CombatHitResultFlags.NormalHit, 0.5f, 1f, 0f, 0f, 0f, 0f,
                                0f, 0f, Vec3.Up, b.Direction,
                                b.GlobalPosition, Vec3.Zero, Vec3.Zero,
                                target.Velocity,
                                Vec3.Up);
                        target.RegisterBlow(b, ref attackCollisionData);

                        // Runs only for an unmounted human that is no longer active after the
                        // blow.
                        if (target.IsHuman && target.MountAgent == null && !target.IsActive())
                        {
                            // The seed sums the position scaled by 1000, so agents falling at
                            // different spots in the same tick get different Random sequences even
                            // with near-equal tick counts.
                            int seed = (int) (target.Position.x * 1000) + (int) (target.Position.y * 1000) +
                                       (int) (target.Position.z * 1000);

                            Random random = new Random((int) (DateTime.UtcNow.Ticks + seed));

                            // Next(5, 11) yields 5 to 10; only 5, 6 and 7 pass the < 8 test, three
                            // of six values, and those index the three act_fire_death actions.
                            int randomInt = random.Next(5, 11);
                            // Outside naval battles a new empty entity carrying the
                            // dragon_terrain_fire_nosmoke particle is placed at the target's
                            // position.
                            if (randomInt < 8 && !base.Mission.IsNavalBattle())
                            {
                                GameEntity newUserParticleEntity = GameEntity.CreateEmpty(Mission.Current.Scene);
                                MatrixFrame targetParticleFrame =
                                    new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f, -1f));
                                targetParticleFrame.origin = target.Position;

                                targetParticleFrame.Elevate(0);

                                ParticleSystem.CreateParticleSystemAttachedToEntity(
                                        "dragon_terrain_fire_nosmoke",
                                        newUserParticleEntity, ref targetParticleFrame);
                                // Channel 0 plays the chosen death action on the target.
                                target.SetActionChannel(0, fireActions[randomInt]);
                            }
                        }

                        // Stepping stops once the target is dead, so later steps deal no more
                        // blows to it.
                        if (target.Health <= 0)
                        {
                            break;
                        }
                    }

                    i++;
                }
            }
        }
    }
}
