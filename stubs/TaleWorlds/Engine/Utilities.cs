// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.IO;

namespace TaleWorlds.Engine
{
    public static class Utilities
    {
        public static string[] LoadOrder { get; set; } = new string[0];

        public static string[] GetModulesNames()
        {
            return (string[])LoadOrder.Clone();
        }

        public static string GetFullModulePath(string moduleName)
        {
            return Path.Combine(TaleWorlds.Library.BasePath.Name, "Modules", moduleName) + "/";
        }
    }
}
