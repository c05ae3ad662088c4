// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Map
{
    public struct MapPatchData
    {
        public MapPatchData(int sceneIndex, float normalizedX, float normalizedY)
        {
            SceneIndex = sceneIndex;
            NormalizedX = normalizedX;
            NormalizedY = normalizedY;
        }

        public int SceneIndex { get; }

        public float NormalizedX { get; }

        public float NormalizedY { get; }
    }
}
