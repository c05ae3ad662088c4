// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public interface IGameStateListener
    {
        void OnActivate();

        void OnDeactivate();

        void OnInitialize();

        void OnFinalize();
    }
}
