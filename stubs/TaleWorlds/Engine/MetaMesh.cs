// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Engine
{
    public class MetaMesh : GameEntityComponent
    {
        private readonly List<Mesh> _meshes = new List<Mesh>();

        public MetaMesh(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public int MeshCount => _meshes.Count;

        /// <summary>
        /// Both flags are ignored and the copy holds no meshes, unlike the engine, which copies the
        /// named resource with its meshes.
        /// </summary>
        public static MetaMesh GetCopy(string metaMeshName, bool showErrors = true, bool mayReturnNull = false)
        {
            return new MetaMesh(metaMeshName);
        }

        public Mesh GetMeshAtIndex(int meshIndex)
        {
            return _meshes[meshIndex];
        }

        public Mesh AddMesh(Mesh mesh)
        {
            _meshes.Add(mesh);
            return mesh;
        }
    }
}
