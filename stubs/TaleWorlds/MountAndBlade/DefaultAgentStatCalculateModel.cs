// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    /// <summary>
    /// Queries give false or zero and stat methods do nothing here; the game computes them from
    /// skills and equipment.
    /// </summary>
    public class DefaultAgentStatCalculateModel : AgentStatCalculateModel
    {
        public override bool CanAgentRideMount(Agent agent, Agent targetMount)
        {
            return false;
        }

        public override float GetDifficultyModifier()
        {
            return 0;
        }

        public override float GetDismountResistance(Agent agent)
        {
            return 0;
        }

        public override float GetKnockBackResistance(Agent agent)
        {
            return 0;
        }

        public override float GetKnockDownResistance(Agent agent, StrikeType strikeType = StrikeType.Invalid)
        {
            return 0;
        }

        public override float GetWeaponDamageMultiplier(Agent agent, WeaponComponentData weapon)
        {
            return 0;
        }

        public override void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData)
        {
        }

        public override void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties)
        {
        }
    }
}
