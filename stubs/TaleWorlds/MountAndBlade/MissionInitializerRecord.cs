// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public struct MissionInitializerRecord
    {
        public string SceneName;
        public string SceneLevels;
        public AtmosphereInfo AtmosphereOnCampaign;
        public bool PlayingInCampaignMode;
        public bool DoNotUseLoadingScreen;
        public float TimeOfDay;

        public MissionInitializerRecord(string name)
        {
            this = default(MissionInitializerRecord);
            SceneName = name;
            SceneLevels = "";
        }
    }
}
