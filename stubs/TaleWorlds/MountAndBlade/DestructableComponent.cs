// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class DestructableComponent : SynchedMissionObject
    {
        public float MaxHitPoint { get; set; } = 100f;

        public float HitPoint { get; set; } = 100f;

        public bool IsDestroyed => HitPoint <= 0f;

        public event Action<DestructableComponent, Agent, int> OnDestroyed;

        public void TriggerOnHit(Agent attackerAgent, int inflictedDamage, Vec3 impactPosition, Vec3 impactDirection, ref MissionWeapon weapon)
        {
            if (IsDestroyed)
            {
                return;
            }
            HitPoint = Math.Max(0f, HitPoint - inflictedDamage);
            if (IsDestroyed)
            {
                OnDestroyed?.Invoke(this, attackerAgent, inflictedDamage);
            }
        }
    }
}
