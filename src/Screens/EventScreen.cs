/*
 * Shows a full-screen popup for one event while an EventPopupState is active. The constructor
 * loads the event sprite category and subscribes to the state. On activation it builds a Gauntlet
 * layer and an EventPanel view model, picks a movie by event title, and takes input focus. While
 * active, Escape and Enter drive the panel's cancel and done actions. Deactivation removes the
 * layer, and finalization unloads the sprites.
 */
using ROT.CampaignBehaviors;
using ROT.ViewModels;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.ScreenSystem;
using TaleWorlds.TwoDimension;

namespace ROT.Screens
{
    [GameStateScreen(typeof(EventPopupState))]
    public class EventScreen : ScreenBase, IGameStateListener
    {
        private GauntletLayer? _gauntletLayer;
        private EventPanel? _dataSource;
        private readonly SpriteCategory _category;
        private readonly EventPopupState _eventPopupState;

        public EventScreen(EventPopupState eventPopupState)
        {
            var spriteData = UIResourceManager.SpriteData;
            var resourceContext = UIResourceManager.ResourceContext;
            var resourceDepot = UIResourceManager.UIResourceDepot;
            // The sprite category is loaded once here and unloaded only in OnFinalize, so its
            // sprites stay available across every activate and deactivate cycle of the state.
            _category = spriteData.SpriteCategories["ui_event_category"];
            _category.Load(resourceContext, resourceDepot);
            _eventPopupState = eventPopupState;
            _eventPopupState.RegisterListener(this);
        }

        void IGameStateListener.OnActivate()
        {
            _gauntletLayer = new GauntletLayer(1, "GauntletLayer", true);
            AddLayer(_gauntletLayer);
            _dataSource = new EventPanel(_eventPopupState);
            // Two exact event titles pick their own movies. Any other title falls back to the
            // generic EventXml movie, including one that differs only in wording or case.
            string eventXmlPath = _dataSource.EventTitle switch
            {
                "Stannis Sails for King's Landing" => "BlackwaterEventWarning",
                "Stannis Claims the Iron Throne" => "BlackwaterEventStannisWin",
                _ => "EventXml"
            };
            _gauntletLayer.LoadMovie(eventXmlPath, _dataSource);
            _gauntletLayer.InputRestrictions.SetInputRestrictions();
            _gauntletLayer.IsFocusLayer = true;
            ScreenManager.TrySetFocus(_gauntletLayer);
        }

        void IGameStateListener.OnDeactivate()
        {
            _gauntletLayer!.InputRestrictions.ResetInputRestrictions();
            _gauntletLayer.IsFocusLayer = false;
            RemoveLayer(_gauntletLayer);
            _dataSource = null;
        }

        protected override void OnFrameTick(float dt)
        {
            base.OnFrameTick(dt);
            // Escape is tested first, so if both keys are released in the same frame only the
            // cancel action runs.
            if (_gauntletLayer!.Input.IsKeyReleased(InputKey.Escape))
                _dataSource!.ExecuteCancel();
            else if (_gauntletLayer.Input.IsKeyReleased(InputKey.Enter))
                _dataSource!.ExecuteDone();
        }

        void IGameStateListener.OnInitialize() { }
        void IGameStateListener.OnFinalize() { _category.Unload(); }
    }
}
