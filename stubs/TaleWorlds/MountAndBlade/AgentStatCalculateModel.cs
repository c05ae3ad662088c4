// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class AgentStatCalculateModel : GameModel
    {
        public abstract bool CanAgentRideMount(Agent agent, Agent targetMount);

        public abstract float GetDifficultyModifier();

        public abstract float GetDismountResistance(Agent agent);

        public abstract float GetKnockBackResistance(Agent agent);

        public abstract float GetKnockDownResistance(Agent agent, StrikeType strikeType = StrikeType.Invalid);

        public abstract float GetWeaponDamageMultiplier(Agent agent, WeaponComponentData weapon);

        public abstract void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData);

        public abstract void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties);
    }
}
