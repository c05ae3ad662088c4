// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Map
{
    public struct PathFaceRecord
    {
        public static readonly PathFaceRecord NullFaceRecord = new PathFaceRecord(-1, -1);

        public PathFaceRecord(int index, int islandIndex)
        {
            FaceIndex = index;
            FaceIslandIndex = islandIndex;
        }

        public int FaceIndex { get; }

        public int FaceIslandIndex { get; }

        public bool IsValid() => FaceIndex >= 0;
    }
}
