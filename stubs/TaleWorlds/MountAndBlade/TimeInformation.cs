// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public struct TimeInformation
    {
        public float TimeOfDay;
        public float NightTimeFactor;
        public float DrynessFactor;
        public float WinterTimeFactor;
        public int Season;
    }
}
