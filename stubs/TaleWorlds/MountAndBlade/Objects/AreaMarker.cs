// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade.Objects
{
    public class AreaMarker : MissionObject
    {
        public float AreaRadius { get; set; } = 3f;

        public int AreaIndex { get; set; }
    }
}
