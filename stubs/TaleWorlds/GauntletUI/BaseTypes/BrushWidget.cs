// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.GauntletUI.BaseTypes
{
    public class BrushWidget : Widget
    {
        public BrushWidget(UIContext context)
            : base(context)
        {
        }

        public Brush Brush { get; set; }
    }
}
