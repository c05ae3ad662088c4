// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade;

namespace SandBox.Objects
{
    // A door of the scene (a Passage script on its entity) the player may pass through while it is active.
    public class Passage : UsableMachine
    {
    }
}
