// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.TwoDimension;

namespace TaleWorlds.Engine.GauntletUI
{
    public class TwoDimensionEngineResourceContext : ITwoDimensionResourceContext
    {
    }
}
