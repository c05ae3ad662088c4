// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.GauntletUI
{
    public class Brush
    {
        public Brush(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
