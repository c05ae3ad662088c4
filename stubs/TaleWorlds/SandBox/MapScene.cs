// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace SandBox
{
    public class MapScene : IMapScene
    {
        public Scene Scene { get; private set; }

        public string SceneName { get; private set; }

        public bool UsesPhysicsMaterials { get; private set; }

        public bool UsesTerrainMeshBlending { get; private set; }

        public void Load()
        {
            Scene = Scene.CreateNewScene(true, false, DecalAtlasGroup.All, "MapScene");
            SceneInitializationData initData = new SceneInitializationData(true);
            initData.UsePhysicsMaterials = false;
            initData.EnableFloraPhysics = false;
            initData.UseTerrainMeshBlending = false;
            initData.CreateOros = false;
            string sceneName = "Main_map";
            Scene.Read(sceneName, ref initData, "");
            SceneName = Scene.Name;
            UsesPhysicsMaterials = initData.UsePhysicsMaterials;
            UsesTerrainMeshBlending = initData.UseTerrainMeshBlending;
        }

        public void GetHeightAtPoint(Vec2 point, ref float height)
        {
            height = Scene != null ? Scene.GetTerrainHeight(point) : 0f;
        }

        // The stand-in map is one plain island.
        public PathFaceRecord GetFaceIndex(Vec2 position)
        {
            return new PathFaceRecord(0, 0);
        }

        public TerrainType GetFaceTerrainType(PathFaceRecord navMeshFace)
        {
            return TerrainType.Plain;
        }

        public TerrainType GetTerrainTypeAtPosition(Vec2 position)
        {
            return TerrainType.Plain;
        }

        public bool AreFacesOnSameIsland(PathFaceRecord startingFace, PathFaceRecord endFace, bool ignoreDisabled)
        {
            return startingFace.FaceIslandIndex == endFace.FaceIslandIndex;
        }

        public MapPatchData GetMapPatchAtPosition(Vec2 position)
        {
            return new MapPatchData(0, 0f, 0f);
        }
    }
}
