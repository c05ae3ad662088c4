// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public class UsableMachine : SynchedMissionObject
    {
        public bool IsDeactivated { get; private set; }

        public void Activate()
        {
            if (IsDeactivated)
            {
                System.Console.WriteLine("[mission] " + GameEntity?.Name + " opens");
            }
            IsDeactivated = false;
        }

        public void Deactivate()
        {
            if (!IsDeactivated)
            {
                System.Console.WriteLine("[mission] " + GameEntity?.Name + " closes");
            }
            IsDeactivated = true;
        }
    }
}
