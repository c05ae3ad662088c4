// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public class Texture
    {
        public Texture(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Texture GetFromResource(string resourceName)
        {
            return new Texture(resourceName);
        }
    }
}
