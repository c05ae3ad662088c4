// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.TwoDimension
{
    public class SpriteCategory
    {
        public SpriteCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsLoaded { get; private set; }

        public void Load(ITwoDimensionResourceContext resourceContext, ResourceDepot resourceDepot)
        {
            IsLoaded = true;
        }

        public void Unload()
        {
            IsLoaded = false;
        }
    }
}
