// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public struct SceneInitializationData
    {
        public bool InitPhysicsWorld;
        public bool LoadNavMesh;
        public bool InitFloraNodes;
        public bool UsePhysicsMaterials;
        public bool EnableFloraPhysics;
        public bool UseTerrainMeshBlending;
        public bool DoNotUseLoadingScreen;
        public bool CreateOros;
        public bool ForTerrainShaderCompile;

        public SceneInitializationData(bool initializeWithDefaults)
        {
            InitPhysicsWorld = initializeWithDefaults;
            LoadNavMesh = initializeWithDefaults;
            InitFloraNodes = initializeWithDefaults;
            UsePhysicsMaterials = initializeWithDefaults;
            EnableFloraPhysics = initializeWithDefaults;
            UseTerrainMeshBlending = initializeWithDefaults;
            DoNotUseLoadingScreen = false;
            CreateOros = false;
            ForTerrainShaderCompile = false;
        }
    }
}
