/*
 * Provides a global popup layer for choosing which storyline wars are enabled in the running
 * campaign. The constructor builds the layer, registers it, and leaves it suspended.
 * ShowStorylineWarsPopup loads sprites, fills a multi-selection view model, takes focus and pauses
 * the game. CloseQuery, handed to the view model as its close callback, undoes each of those
 * steps. While the popup is open, the early and late ticks handle the hotkeys and update the view
 * model.
 */
using System.Linq;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.ViewModelCollection.Inquiries;
using TaleWorlds.ScreenSystem;
using TaleWorlds.TwoDimension;

namespace ROT.Screens
{
    internal class StorylinePopupLayer : GlobalLayer
    {
        private readonly GauntletLayer _gauntletLayer;
        private IGauntletMovie? _movie;
        private MultiSelectionQueryPopUpVM? _datasource;
        private SpriteCategory? _clanCategory;
        private SpriteCategory? _kingdomCategory;

        public StorylinePopupLayer()
        {
            // The layer is created and registered once, then suspended straight away, so it sits
            // idle among the global layers until the popup is shown.
            _gauntletLayer = new GauntletLayer(4600, "GauntletLayer", false);
            _gauntletLayer.Input.RegisterHotKeyCategory(HotKeyManager.GetCategory("GenericPanelGameKeyCategory"));
            Layer = _gauntletLayer;
            ScreenManager.AddGlobalLayer(this, true);
            ScreenManager.SetSuspendLayer(Layer, true);
        }

        public void ShowStorylineWarsPopup()
        {
            if (Campaign.Current == null)
            {
                InformationManager.ShowInquiry(new InquiryData(new TextObject("{=oZrVNUOk}Error").ToString(), new TextObject("{=ROTrCEbMrlr}You must load a save game to edit storyline wars.").ToString(), true, false, new TextObject("{=Y94H6XnK}Accept").ToString(), string.Empty, () => { }, null));
                return;
            }
            // A second call while the popup is already open does nothing, and so does any call
            // made during a mission.
            if (_datasource != null || Mission.Current != null) return;

            var spriteData = UIResourceManager.SpriteData;
            var ctx = UIResourceManager.ResourceContext;
            var depot = UIResourceManager.UIResourceDepot;

            // These clan and kingdom sprite loads are matched by the unloads in CloseQuery.
            _clanCategory = spriteData.SpriteCategories["ui_clan"];
            _clanCategory.Load(ctx, depot);
            _kingdomCategory = spriteData.SpriteCategories["ui_kingdom"];
            _kingdomCategory.Load(ctx, depot);

            _datasource = new MultiSelectionQueryPopUpVM(CloseQuery);
            // Wars are listed in StartDay order, each war object serving as its element's
            // identifier. A minimum of 0 and a maximum of 9999999 let any number of wars be
            // ticked, including none. On confirm, each war's IsEnabled is set to whether that
            // object is among the selected elements (object == compares references). For example,
            // ticking two of five wars leaves the other three disabled.
            _datasource.SetData(
                new MultiSelectionInquiryData(
                    new TextObject("{=ROTtqqTEaiN}Edit Storyline Wars").ToString(),
                    string.Empty,
                    SubModule.StorylineWars.Wars.OrderBy(w => w.StartDay).ToList()
                        .ConvertAll(w => new InquiryElement(w, string.Empty, null)),
                    true, 0, 9999999, GameTexts.FindText("str_done").ToString(), string.Empty,
                    list => SubModule.StorylineWars.Wars.ForEach(w => w.IsEnabled = list.Any(e => e.Identifier == w)),
                    null, null, true));

            _movie = _gauntletLayer.LoadMovie("StorylineWarsPopup", _datasource);
            InformationManager.HideTooltip();
            SetLayerFocus(true);
            _datasource.ForceRefreshKeyVisuals();
            _datasource.SetCancelInputKey(HotKeyManager.GetCategory("GenericPanelGameKeyCategory").GetHotKey("Exit"));
            _datasource.SetDoneInputKey(HotKeyManager.GetCategory("GenericPanelGameKeyCategory").GetHotKey("Confirm"));
            // The active-state disable request and the engine pause are both reversed in
            // CloseQuery, so the two methods must stay balanced.
            GameStateManager.Current.RegisterActiveStateDisableRequest(this);
            MBCommon.PauseGameEngine();
        }

        /// <summary>
        /// Clearing _datasource is what allows the popup to be opened again. It also turns the tick
        /// handlers back into no-ops.
        /// </summary>
        private void CloseQuery()
        {
            SetLayerFocus(false);
            if (_movie != null)
            {
                _gauntletLayer.ReleaseMovie(_movie);
                _movie = null;
            }
            _datasource = null;
            _clanCategory!.Unload();
            _kingdomCategory!.Unload();
            GameStateManager.Current.UnregisterActiveStateDisableRequest(this);
            MBCommon.UnPauseGameEngine();
        }

        private void SetLayerFocus(bool isFocused)
        {
            // When gaining focus, the layer is unsuspended before it takes focus and input
            // restrictions. When releasing, restrictions are reset before the layer is suspended
            // again.
            if (isFocused)
            {
                ScreenManager.SetSuspendLayer(Layer, false);
                Layer.IsFocusLayer = true;
                ScreenManager.TrySetFocus(Layer);
                Layer.InputRestrictions.SetInputRestrictions();
            }
            else
            {
                Layer.InputRestrictions.ResetInputRestrictions();
                ScreenManager.SetSuspendLayer(Layer, true);
                Layer.IsFocusLayer = false;
                ScreenManager.TryLoseFocus(Layer);
            }
        }

        protected override void OnEarlyTick(float dt)
        {
            base.OnEarlyTick(dt);
            if (_datasource == null) return;
            // While the popup is open, focus is taken back on every tick if another layer has it.
            if (ScreenManager.FocusedLayer != Layer)
                SetLayerFocus(true);

            // Confirm requires the OK button to be both shown and enabled, while Exit only
            // requires Cancel to be shown. Confirm is checked first.
            if (_datasource.IsButtonOkShown && _datasource.IsButtonOkEnabled && _gauntletLayer.Input.IsHotKeyDownAndReleased("Confirm"))
            {
                UISoundsHelper.PlayUISound("event:/ui/panels/next");
                _datasource.ExecuteAffirmativeAction();
            }
            else if (_datasource.IsButtonCancelShown && _gauntletLayer.Input.IsHotKeyDownAndReleased("Exit"))
            {
                UISoundsHelper.PlayUISound("event:/ui/panels/next");
                _datasource.ExecuteNegativeAction();
            }
        }

        protected override void OnLateTick(float dt)
        {
            base.OnLateTick(dt);
            // The view model is ticked only while the popup is open.
            _datasource?.OnTick(dt);
        }
    }
}
