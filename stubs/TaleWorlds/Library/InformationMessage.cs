// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Library
{
    public class InformationMessage
    {
        public InformationMessage(string information)
            : this(information, Colors.White)
        {
        }

        public InformationMessage(string information, Color color)
        {
            Information = information;
            Color = color;
        }

        public string Information { get; set; }
        public Color Color { get; set; }
    }
}
