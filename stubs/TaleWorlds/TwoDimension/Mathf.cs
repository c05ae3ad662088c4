// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.TwoDimension
{
    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }
    }
}
