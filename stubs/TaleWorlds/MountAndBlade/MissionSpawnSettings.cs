// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    /// <summary>
    /// Holds a reinforcement interval and a batch size for each side, all set by its constructor.
    /// </summary>
    public struct MissionSpawnSettings
    {
        public float GlobalReinforcementInterval;
        public int DefenderReinforcementBatchSize;
        public int AttackerReinforcementBatchSize;

        public MissionSpawnSettings(float globalReinforcementInterval, int defenderReinforcementBatchSize, int attackerReinforcementBatchSize)
        {
            GlobalReinforcementInterval = globalReinforcementInterval;
            DefenderReinforcementBatchSize = defenderReinforcementBatchSize;
            AttackerReinforcementBatchSize = attackerReinforcementBatchSize;
        }
    }
}
