// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class Scene
    {
        private readonly List<GameEntity> _entities = new List<GameEntity>();

        // A scene the modules ship (Modules/*/SceneObj/<name>/scene.xscene) brings its entities.
        public Scene(string name = "")
        {
            Name = name ?? "";
            string file = Name.Length == 0 ? null : ModuleFiles(Path.Combine("SceneObj", Name), "scene.xscene").FirstOrDefault();
            if (file != null)
            {
                var document = new XmlDocument();
                document.Load(file);
                foreach (XmlNode node in document.SelectNodes("/scene/entities/game_entity"))
                {
                    AddEntity(GameEntity.FromXml(this, node, true));
                }
            }
        }

        public string Name { get; set; }

        public float WaterLevel { get; set; }

        public float TerrainHeight { get; set; }

        public bool ClothSimulationEnabled { get; private set; }

        public IReadOnlyList<GameEntity> Entities => _entities;

        public static Scene CreateNewScene(bool initialize_physics = true, bool enable_decals = true, DecalAtlasGroup atlasGroup = DecalAtlasGroup.All, string sceneName = "mono_renderscene")
        {
            return new Scene(sceneName);
        }

        /// <summary>
        /// Only the name changes and a line is printed; unlike the engine, no scene content is
        /// loaded for the given name.
        /// </summary>
        public bool Read(string sceneName, ref SceneInitializationData initData, string forcedAtmoName = "")
        {
            Name = sceneName;
            System.Console.WriteLine("[scene] read " + sceneName);
            return true;
        }

        internal static IEnumerable<string> ModuleFiles(string folder, string pattern)
        {
            string modules = Path.Combine(BasePath.Name, "Modules");
            return Directory.Exists(modules)
                ? Directory.GetDirectories(modules).Select(d => Path.Combine(d, folder)).Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, pattern))
                : Enumerable.Empty<string>();
        }

        public void AddEntity(GameEntity entity)
        {
            if (entity != null && !_entities.Contains(entity))
            {
                _entities.Add(entity);
            }
        }

        public void RemoveEntity(GameEntity entity, int removeReason)
        {
            if (entity != null && _entities.Remove(entity))
            {
                entity.Remove(removeReason);
            }
        }

        public GameEntity FindEntityWithTag(string tag)
        {
            return _entities.FirstOrDefault(e => e.HasTag(tag));
        }

        public IEnumerable<GameEntity> FindEntitiesWithTag(string tag)
        {
            return _entities.Where(e => e.HasTag(tag)).ToList();
        }

        /// <summary>
        /// The position is ignored and every point gets the same stored height, while the engine
        /// samples the terrain at the given point.
        /// </summary>
        public float GetTerrainHeight(Vec2 position, bool checkHoles = true)
        {
            return TerrainHeight;
        }

        public float GetWaterLevel()
        {
            return WaterLevel;
        }

        public void SetClothSimulationState(bool state)
        {
            System.Console.WriteLine("[scene] " + Name + ": cloth simulation " + (state ? "on" : "off"));
            ClothSimulationEnabled = state;
        }

        /// <summary>
        /// collidedEntity is always null here, and the hit test only checks against a flat terrain
        /// at TerrainHeight, not against scene geometry as the engine does.
        /// </summary>
        public bool RayCastForClosestEntityOrTerrain(Vec3 sourcePoint, Vec3 targetPoint, out float collisionDistance, out GameEntity collidedEntity, float rayThickness = 0.01f, BodyFlags excludeBodyFlags = BodyFlags.None)
        {
            collidedEntity = null;
            return RayCastForClosestEntityOrTerrain(sourcePoint, targetPoint, out collisionDistance, rayThickness, excludeBodyFlags);
        }

        public bool RayCastForClosestEntityOrTerrain(Vec3 sourcePoint, Vec3 targetPoint, out float collisionDistance, float rayThickness = 0.01f, BodyFlags excludeBodyFlags = BodyFlags.None)
        {
            collisionDistance = float.NaN;
            if (sourcePoint.z >= TerrainHeight && targetPoint.z >= TerrainHeight)
            {
                return false;
            }
            float dz = sourcePoint.z - targetPoint.z;
            float fraction = dz > 0f ? (sourcePoint.z - TerrainHeight) / dz : 0f;
            collisionDistance = sourcePoint.Distance(targetPoint) * fraction;
            return true;
        }
    }
}
