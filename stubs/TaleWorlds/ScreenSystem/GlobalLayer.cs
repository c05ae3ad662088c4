// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.ScreenSystem
{
    public class GlobalLayer
    {
        public ScreenLayer Layer { get; protected set; }

        internal void EarlyTick(float dt)
        {
            OnEarlyTick(dt);
        }

        internal void LateTick(float dt)
        {
            OnLateTick(dt);
        }

        protected virtual void OnEarlyTick(float dt)
        {
        }

        protected virtual void OnLateTick(float dt)
        {
        }
    }
}
