// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.Map
{
    public interface IMapScene
    {
        PathFaceRecord GetFaceIndex(Vec2 position);

        TerrainType GetFaceTerrainType(PathFaceRecord navMeshFace);

        TerrainType GetTerrainTypeAtPosition(Vec2 position);

        bool AreFacesOnSameIsland(PathFaceRecord startingFace, PathFaceRecord endFace, bool ignoreDisabled);

        MapPatchData GetMapPatchAtPosition(Vec2 position);

        void GetHeightAtPoint(Vec2 point, ref float height);
    }
}
