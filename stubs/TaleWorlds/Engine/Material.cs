// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Engine
{
    public class Material
    {
        private readonly Dictionary<MBTextureType, Texture> _textures = new Dictionary<MBTextureType, Texture>();

        public Material(string name)
        {
            Name = name;
        }

        public enum MBTextureType
        {
            DiffuseMap,
            DiffuseMap2,
            BumpMap,
            EnvironmentMap,
            SpecularMap
        }

        public string Name { get; }

        /// <summary>
        /// Each call gives a new material with no textures, whereas the engine returns the loaded
        /// resource with its textures.
        /// </summary>
        public static Material GetFromResource(string materialName)
        {
            return new Material(materialName);
        }

        public Material CreateCopy()
        {
            Material copy = new Material(Name);
            foreach (KeyValuePair<MBTextureType, Texture> texture in _textures)
            {
                copy._textures[texture.Key] = texture.Value;
            }
            return copy;
        }

        public void SetTexture(MBTextureType textureType, Texture texture)
        {
            _textures[textureType] = texture;
        }

        public Texture GetTexture(MBTextureType textureType)
        {
            return _textures.TryGetValue(textureType, out Texture texture) ? texture : null;
        }
    }
}
