// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Library
{
    public static class Colors
    {
        public static readonly Color White = new Color(1f, 1f, 1f);
        public static readonly Color Red = new Color(1f, 0f, 0f);
        public static readonly Color Green = new Color(0f, 1f, 0f);
        public static readonly Color Magenta = new Color(1f, 0f, 1f);
    }
}
