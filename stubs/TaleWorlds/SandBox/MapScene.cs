// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace SandBox
{
    public class MapScene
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
    }
}
