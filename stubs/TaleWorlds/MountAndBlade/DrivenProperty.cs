// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public enum DrivenProperty
    {
        None = -1,
        AiRangedHorsebackMissileRange,
        SwingSpeedMultiplier,
        ThrustOrRangedReadySpeedMultiplier,
        HandlingMultiplier,
        ReloadSpeed,
        MaxSpeedMultiplier,
        CombatMaxSpeedMultiplier,
        ArmorHead,
        ArmorTorso,
        ArmorLegs,
        ArmorArms,
        Count
    }
}
