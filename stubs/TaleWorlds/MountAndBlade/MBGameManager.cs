// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public abstract class MBGameManager
    {
        public static MBGameManager Current { get; private set; }

        public static void StartNewGame(MBGameManager gameLoader)
        {
            Current = gameLoader;
            System.Console.WriteLine("[game] starting a new game with " + gameLoader.GetType().Name);
            LoadingWindow.EnableGlobalLoadingWindow();
            gameLoader.OnNewGameStarted();
        }

        protected virtual void OnNewGameStarted()
        {
        }
    }
}
