// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.IO;
using TaleWorlds.Engine;

namespace SandBox
{
    public class SettlementPositionScript : ScriptComponentBehavior
    {
        private string SettlementsDistanceCacheFilePath
        {
            get
            {
                return Path.Combine(Utilities.GetFullModulePath("SandBox"), "ModuleData", "settlements_distance_cache.bin");
            }
        }

        public string DistanceCacheFilePath => SettlementsDistanceCacheFilePath;
    }
}
