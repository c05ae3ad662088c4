// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace TaleWorlds.MountAndBlade
{
    public class GameSceneDataManager
    {
        public static GameSceneDataManager Instance { get; set; } = new GameSceneDataManager();

        public List<SingleplayerBattleSceneData> SingleplayerBattleScenes { get; } = new List<SingleplayerBattleSceneData>();

        public void LoadSPBattleScenes(string path)
        {
            if (!File.Exists(path))
            {
                System.Console.WriteLine("[scenes] no battle scene file at " + path);
                return;
            }
            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlNode node in document.SelectNodes("//Scene"))
            {
                string id = node.Attributes?["id"]?.Value;
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                string indices = node.Attributes?["map_indices"]?.Value ?? "";
                List<int> mapIndices = indices.Split(',').Select(i => i.Trim()).Where(i => int.TryParse(i, out _)).Select(int.Parse).ToList();
                SingleplayerBattleScenes.Add(new SingleplayerBattleSceneData(id, mapIndices));
            }
        }
    }
}
