// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Engine;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MissionObject : ScriptComponentBehavior
    {
        public Mission Mission => Mission.Current;

        public bool HasDynamicNavmesh { get; private set; }

        protected override void OnInit()
        {
        }

        protected void AttachDynamicNavmeshToEntity()
        {
            HasDynamicNavmesh = true;
        }
    }
}
