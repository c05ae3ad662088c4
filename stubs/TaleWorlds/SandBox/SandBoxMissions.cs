// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade;

namespace SandBox
{
    public static class SandBoxMissions
    {
        /// <summary>
        /// This stub ignores decalAtlasGroup, which the game stores on the record.
        /// </summary>
        public static MissionInitializerRecord CreateSandBoxMissionInitializerRecord(string sceneName, string sceneLevels = "", bool doNotUseLoadingScreen = false, DecalAtlasGroup decalAtlasGroup = DecalAtlasGroup.All)
        {
            MissionInitializerRecord record = new MissionInitializerRecord(sceneName);
            record.SceneLevels = sceneLevels;
            record.DoNotUseLoadingScreen = doNotUseLoadingScreen;
            record.PlayingInCampaignMode = true;
            return record;
        }
    }
}
