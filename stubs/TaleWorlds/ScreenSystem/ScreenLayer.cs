// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.InputSystem;

namespace TaleWorlds.ScreenSystem
{
    public class ScreenLayer
    {
        public ScreenLayer(int localOrder, string categoryId)
        {
            LocalOrder = localOrder;
            CategoryId = categoryId;
            InputRestrictions = new InputRestrictions();
        }

        public int LocalOrder { get; }

        public string CategoryId { get; }

        public InputContext Input { get; } = new InputContext();

        public InputRestrictions InputRestrictions { get; }

        public bool IsFocusLayer { get; set; }
    }
}
