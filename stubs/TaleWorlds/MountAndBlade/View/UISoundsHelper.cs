// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.MountAndBlade.View
{
    public static class UISoundsHelper
    {
        public static List<string> PlayedSounds { get; } = new List<string>();

        public static void PlayUISound(string soundName)
        {
            PlayedSounds.Add(soundName);
        }
    }
}
