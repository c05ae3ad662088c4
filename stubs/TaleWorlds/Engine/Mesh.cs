// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public class Mesh
    {
        public uint Color { get; set; } = uint.MaxValue;

        public uint Color2 { get; set; } = uint.MaxValue;

        public Material Material { get; private set; }

        public void SetMaterial(Material material)
        {
            Material = material;
        }
    }
}
