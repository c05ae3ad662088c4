// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.GauntletUI.BaseTypes
{
    public class Widget
    {
        public Widget(UIContext context)
        {
            Context = context;
        }

        public UIContext Context { get; }
    }
}
