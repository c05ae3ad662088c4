// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.Engine
{
    /// <summary>
    /// Only keeps a mode flag and prints to the console; no music plays, unlike the game's music
    /// manager.
    /// </summary>
    public class MBMusicManager
    {
        private MBMusicManager()
        {
        }

        public static MBMusicManager Current { get; private set; }

        public MusicMode CurrentMode { get; private set; }

        public static void Create()
        {
            Current = new MBMusicManager();
        }

        public static bool IsActive()
        {
            return Current != null;
        }

        public void Initialize()
        {
            CurrentMode = MusicMode.Paused;
            Console.WriteLine("[music] initialized");
        }

        public void ActivateMenuMode()
        {
            CurrentMode = MusicMode.Menu;
            Console.WriteLine("[music] menu mode");
        }
    }
}
