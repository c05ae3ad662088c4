// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public static class MBCommon
    {
        public static bool IsPaused { get; private set; }

        public static void PauseGameEngine()
        {
            IsPaused = true;
        }

        public static void UnPauseGameEngine()
        {
            IsPaused = false;
        }
    }
}
