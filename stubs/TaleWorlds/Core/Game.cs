// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public class Game
    {
        public enum State
        {
            Running,
            Destroyed
        }

        public Game(GameType gameType, MBObjectManager objectManager)
        {
            GameType = gameType;
            ObjectManager = objectManager;
            GameStateManager = new GameStateManager();
            GameStateManager.Current = GameStateManager;
            CurrentState = State.Running;
            Current = this;
        }

        public static Game Current { get; set; }

        public GameType GameType { get; }

        public MBObjectManager ObjectManager { get; }

        public GameStateManager GameStateManager { get; }

        /// <summary>
        /// Fixed at Running in this stub, unlike the game, which sets Destroyed at teardown.
        /// </summary>
        public State CurrentState { get; }
    }
}
