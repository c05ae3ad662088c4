// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot()
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }

        public virtual void OnGameInitializationFinished(Game game)
        {
        }

        public virtual void OnAfterGameInitializationFinished(Game game, object starterObject)
        {
        }

        public virtual void OnMissionBehaviorInitialize(Mission mission)
        {
        }

        protected internal virtual void OnApplicationTick(float dt)
        {
        }
    }
}
