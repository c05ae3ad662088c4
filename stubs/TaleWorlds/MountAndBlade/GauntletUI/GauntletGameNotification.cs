// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.MountAndBlade.GauntletUI
{
    public class GauntletGameNotification : GlobalLayer
    {
        public static GauntletGameNotification Current { get; private set; }

        public static void Initialize()
        {
            if (Current == null)
            {
                Current = new GauntletGameNotification();
                ScreenManager.AddGlobalLayer(Current, false);
            }
        }

        public static void OnFinalize()
        {
            Current = null;
        }
    }
}
