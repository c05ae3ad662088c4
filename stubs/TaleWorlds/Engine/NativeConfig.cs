// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public static class NativeConfig
    {
        public static bool DisableSound { get; set; }
    }
}
