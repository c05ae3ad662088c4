// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.GauntletUI.Data
{
    public interface IGauntletMovie
    {
        string MovieName { get; }

        ViewModel ViewModel { get; }
    }
}
