// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public class AgentDrivenProperties
    {
        private readonly float[] _statValues = new float[(int)DrivenProperty.Count];

        public AgentDrivenProperties()
        {
            SetStat(DrivenProperty.SwingSpeedMultiplier, 1f);
            SetStat(DrivenProperty.ThrustOrRangedReadySpeedMultiplier, 1f);
            SetStat(DrivenProperty.HandlingMultiplier, 1f);
            SetStat(DrivenProperty.MaxSpeedMultiplier, 1f);
            SetStat(DrivenProperty.CombatMaxSpeedMultiplier, 1f);
        }

        public float SwingSpeedMultiplier => GetStat(DrivenProperty.SwingSpeedMultiplier);

        public float ThrustOrRangedReadySpeedMultiplier => GetStat(DrivenProperty.ThrustOrRangedReadySpeedMultiplier);

        public float CombatMaxSpeedMultiplier => GetStat(DrivenProperty.CombatMaxSpeedMultiplier);

        public float GetStat(DrivenProperty propertyEnum)
        {
            return _statValues[(int)propertyEnum];
        }

        public void SetStat(DrivenProperty propertyEnum, float value)
        {
            _statValues[(int)propertyEnum] = value;
        }
    }
}
