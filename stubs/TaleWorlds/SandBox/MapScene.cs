// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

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

        // The stand-in map is one island of plain land; each terrain area of the world (a ford) is a
        // face of its own, numbered from 1.
        private static MBReadOnlyList<TerrainArea> Areas => MBObjectManager.Instance.GetObjectTypeList<TerrainArea>();

        public void GetHeightAtPoint(Vec2 point, ref float height)
        {
            int face = GetFaceIndex(point).FaceIndex;
            height = face > 0 ? Areas[face - 1].Height : Scene != null ? Scene.GetTerrainHeight(point) : 0f;
        }

        public PathFaceRecord GetFaceIndex(Vec2 position)
        {
            return new PathFaceRecord(Areas.FindIndex(a => a.Position2D.Distance(position) <= a.Radius) + 1, 0);
        }

        public TerrainType GetFaceTerrainType(PathFaceRecord navMeshFace)
        {
            return navMeshFace.FaceIndex > 0 ? Areas[navMeshFace.FaceIndex - 1].TerrainType : TerrainType.Plain;
        }

        public TerrainType GetTerrainTypeAtPosition(Vec2 position)
        {
            return GetFaceTerrainType(GetFaceIndex(position));
        }

        /// <summary>
        /// In this stub ignoreDisabled is ignored and faces match by island index alone, while the
        /// game checks connectivity on the scene's navigation mesh.
        /// </summary>
        public bool AreFacesOnSameIsland(PathFaceRecord startingFace, PathFaceRecord endFace, bool ignoreDisabled)
        {
            return startingFace.FaceIslandIndex == endFace.FaceIslandIndex;
        }

        /// <summary>
        /// This stub always returns the same zeroed patch, while the game reads the map patch found
        /// at the position.
        /// </summary>
        public MapPatchData GetMapPatchAtPosition(Vec2 position)
        {
            return new MapPatchData(0, 0f, 0f);
        }
    }
}
