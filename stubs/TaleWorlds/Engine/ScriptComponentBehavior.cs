// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public abstract class ScriptComponentBehavior
    {
        public GameEntity GameEntity { get; internal set; }

        public Scene Scene => GameEntity?.Scene;

        protected virtual void OnInit()
        {
        }

        protected virtual void OnRemoved(int removeReason)
        {
        }

        internal void AttachTo(GameEntity entity)
        {
            GameEntity = entity;
            OnInit();
        }

        internal void Detach(int removeReason)
        {
            OnRemoved(removeReason);
            GameEntity = null;
        }
    }
}
