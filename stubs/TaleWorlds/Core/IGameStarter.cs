// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Core
{
    public interface IGameStarter
    {
        IEnumerable<GameModel> Models { get; }
    }
}
