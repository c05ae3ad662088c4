// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.MountAndBlade
{
    public struct SingleplayerBattleSceneData
    {
        private readonly string _sceneId;

        public SingleplayerBattleSceneData(string sceneID, List<int> mapIndices)
        {
            _sceneId = sceneID;
            MapIndices = mapIndices ?? new List<int>();
        }

        public string SceneID
        {
            get
            {
                return _sceneId;
            }
        }

        public List<int> MapIndices { get; }
    }
}
