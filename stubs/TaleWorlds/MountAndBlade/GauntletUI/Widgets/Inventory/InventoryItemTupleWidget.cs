// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.GauntletUI;
using TaleWorlds.GauntletUI.BaseTypes;

namespace TaleWorlds.MountAndBlade.GauntletUI.Widgets.Inventory
{
    public class InventoryItemTupleWidget : BrushWidget
    {
        private string _itemID;

        public InventoryItemTupleWidget(UIContext context)
            : base(context)
        {
            MainContainer = new BrushWidget(context);
        }

        public Brush DefaultBrush { get; set; }

        public BrushWidget MainContainer { get; set; }

        public string ItemID
        {
            get => _itemID;
            set
            {
                if (value != _itemID)
                {
                    _itemID = value;
                }
            }
        }
    }
}
