using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ScreenSystem;

namespace ROT.ViewModels
{
    /// <summary>
    /// View model for the "GankPreview" movie, which shows the item just taken from a lord. The
    /// panel builds its own layer; the caller adds it to the top screen, and the close button takes
    /// it off again.
    /// </summary>
    public class GankPreviewPanel : ViewModel
    {
        public readonly GauntletLayer layer;
        private readonly EquipmentElement _item;

        public GankPreviewPanel(EquipmentElement item)
        {
            _item = item;
            // Order 4500 keeps the preview above the map and menus and below the storyline popup
            // (4600).
            layer = new GauntletLayer(4500, "GauntletLayer", false);
            layer.LoadMovie("GankPreview", this);
            layer.InputRestrictions.SetInputRestrictions();
            layer.IsFocusLayer = true;
            ScreenManager.TrySetFocus(layer);
        }

        public void ExecuteClose()
        {
            layer.InputRestrictions.ResetInputRestrictions();
            layer.IsFocusLayer = false;
            ScreenManager.TryLoseFocus(layer);
            ScreenManager.TopScreen.RemoveLayer(layer);
        }

        [DataSourceProperty]
        public string TitleText
        {
            get => new TextObject("{=ROTq3TkVn8Ws}You took").ToString();
        }

        [DataSourceProperty]
        public string ItemName
        {
            get => _item.Item.Name.ToString();
        }

        /// <summary>
        /// The item's id, which the movie's item image is drawn from.
        /// </summary>
        [DataSourceProperty]
        public string ItemId
        {
            get => _item.Item.StringId;
        }

        [DataSourceProperty]
        public string DoneText
        {
            get => GameTexts.FindText("str_done").ToString();
        }
    }
}
