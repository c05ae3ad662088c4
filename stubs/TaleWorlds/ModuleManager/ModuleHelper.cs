// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.ModuleManager
{
    public static class ModuleHelper
    {
        public static string GetModuleFullPath(string moduleId)
        {
            return BasePath.Name + "Modules/" + moduleId + "/";
        }
    }
}
