using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
    /// <summary>
    /// Lets a chariot run men down: while it is ridden and moving at speed, enemy foot soldiers
    /// within two metres are knocked down and take a light blunt hit from the driver. Each man can
    /// be knocked down by the same chariot at most once every three seconds.
    /// </summary>
    public class ExtraChariotComponent : AgentComponent
    {
        private const float MinimumSpeed = 3f;
        private const float TrampleRadius = 2f;
        private const float KnockDownCooldown = 3f;
        private const int TrampleDamage = 10;

        private readonly Agent _chariot;
        private readonly Dictionary<Agent, float> _lastKnockDown = new Dictionary<Agent, float>();
        private float _time;

        public ExtraChariotComponent(Agent agent) : base(agent)
        {
            _chariot = agent;
        }

        public override void OnTickAsAI(float dt)
        {
            base.OnTickAsAI(dt);
            _time += dt;
            Agent driver = _chariot.RiderAgent;
            if (!_chariot.IsActive() || driver?.Team == null || _chariot.MovementVelocity.Length < MinimumSpeed)
            {
                return;
            }

            foreach (Agent target in Mission.Current.GetNearbyAgents(_chariot.Position.AsVec2, TrampleRadius, new MBList<Agent>()))
            {
                // Only enemy men on foot are run down; riders, mounts and the driver's own side
                // are left alone.
                if (!target.IsHuman || !target.IsActive() || target.MountAgent != null || target.Team == null || target.Team.Side == driver.Team.Side)
                {
                    continue;
                }
                if (_lastKnockDown.TryGetValue(target, out float last) && _time - last < KnockDownCooldown)
                {
                    continue;
                }
                _lastKnockDown[target] = _time;
                KnockDown(driver, target);
            }
        }

        private void KnockDown(Agent driver, Agent target)
        {
            Blow b = new Blow(driver.Index);
            b.DamageType = DamageTypes.Blunt;
            b.BoneIndex = target.Monster.HeadLookDirectionBoneIndex;
            b.GlobalPosition = target.Position;
            b.GlobalPosition.z = b.GlobalPosition.z + target.GetEyeGlobalHeight();
            b.BaseMagnitude = TrampleDamage;
            b.InflictedDamage = TrampleDamage;
            b.SwingDirection = _chariot.LookDirection;
            b.BlowFlag = BlowFlags.KnockDown;
            AttackCollisionData attackCollisionData =
                AttackCollisionData.GetAttackCollisionDataForDebugPurpose(
                    false, false, false, true, false, false,
                    false, false, false, false, false, false,
                    CombatCollisionResult.StrikeAgent, -1, 0, 2,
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
