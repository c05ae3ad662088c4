// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.IO;

namespace TaleWorlds.Library
{
    public static class BasePath
    {
        // The game's root folder (holding Modules/), ending in a separator; the launcher may set it.
        public static string Name { get; set; } = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
    }
}
