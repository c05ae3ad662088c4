/*
 * Shows a poppy HUD during battle or stealth and lets the player press Q to use one poppy, healing
 * the main agent by up to 50 health. The view builds the view model and a Gauntlet layer once the
 * mission screen exists, forwards mission mode changes so visibility follows the mode, and removes
 * the layer on finalize. The view model reads the count from the main party's item roster when it
 * is created. Each use removes one poppy from the roster and lowers the shown count, then plays a
 * sound at the agent's position.
 */
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.ImageIdentifiers;
using TaleWorlds.Engine;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.ViewModelCollection.Order;
using TaleWorlds.ObjectSystem;

namespace ROT.MissionBehaviors
{
    [DefaultView]
    public class ROTPoppyMissionView : MissionView
    {
        private GauntletLayer _layer;
        private IGauntletMovie _movie;
        private PoppyMissionVM _dataSource;

        public override void OnBehaviorInitialize()
        {
            // Init can be reached twice, from behavior init and again from screen init, and this
            // guard makes only the first call that finds a screen build the layer.
            if (_dataSource is not null || MissionScreen is null)
            {
                return;
            }
            base.OnMissionScreenInitialize();

            _dataSource = new PoppyMissionVM(Mission);

            _layer = new GauntletLayer(1, "GauntletLayer");
            _movie = _layer.LoadMovie("PoppyHUD", _dataSource);

            MissionScreen.AddLayer(_layer);
        }

        public override void OnMissionScreenInitialize()
        {
            base.OnMissionScreenInitialize();
            OnBehaviorInitialize();
        }

        public override void OnMissionScreenFinalize()
        {
            base.OnMissionScreenFinalize();
            // Clearing the fields lets a later init pass the null check and rebuild everything.
            MissionScreen.RemoveLayer(_layer);

            _movie = null;
            _layer = null;
            _dataSource = null;
        }

        public override void OnMissionScreenTick(float dt)
        {
            base.OnMissionScreenTick(dt);

            // The view model itself rejects the press when the HUD is hidden or no poppy is left.
            if (Input.IsKeyPressed(InputKey.Q))
            {
                _dataSource.DrinkMedicine();
            }
        }

        public override void OnMissionModeChange(MissionMode oldMissionMode, bool atStart)
        {
            base.OnMissionModeChange(oldMissionMode, atStart);
            // Null-conditional because mode changes can arrive before the view model has been
            // built.
            _dataSource?.OnMissionModeChanged(Mission);
        }
    }

    public class PoppyMissionVM : ViewModel
    {
        private readonly Mission _mission;
        /// <summary>
        /// The sound event id is resolved once in the constructor and reused on every use.
        /// </summary>
        private readonly int _soundIndex;

        private int _poppyAmount;
        private bool _isVisible;

        public PoppyMissionVM(Mission mission)
        {
            _mission = mission;

            var roster = MobileParty.MainParty.ItemRoster;
            var poppy = MBObjectManager.Instance.GetObject<ItemObject>("poppy");

            // The count is read only here, so roster changes made outside DrinkMedicine do not
            // show until a new view model is created.
            PoppyAmount = roster.GetItemNumber(poppy);

            _soundIndex = SoundEvent.GetEventIdFromString("poppy/take");
            OnMissionModeChanged(mission);
        }

        public void OnMissionModeChanged(Mission mission)
        {
            // For example, Battle with 3 poppies is visible, while Battle with 0 poppies or any
            // other mode is hidden.
            IsVisible = (mission.Mode == MissionMode.Battle || mission.Mode == MissionMode.Stealth) && _poppyAmount > 0;
        }

        [DataSourceProperty]
        public int PoppyAmount
        {
            get => _poppyAmount;
            set
            {
                // Notifies the HUD binding only on an actual change.
                if (value != _poppyAmount)
                {
                    _poppyAmount = value;
                    OnPropertyChangedWithValue(value, nameof(PoppyAmount));
                }
            }
        }

        [DataSourceProperty]
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    OnPropertyChangedWithValue(value, nameof(IsVisible));
                }
            }
        }

        public void DrinkMedicine()
        {
            if (!IsVisible)
                return;

            if (_mission.MainAgent is null)
                return;

            var roster = MobileParty.MainParty.ItemRoster;
            var poppy = MBObjectManager.Instance.GetObject<ItemObject>("poppy");

            // The roster is rechecked rather than trusting PoppyAmount, because the roster holds
            // the real stock.
            if (roster.GetItemNumber(poppy) <= 0)
                return;

            roster.AddToCounts(poppy, -1);

            var agent = _mission.MainAgent;
            var prevHealth = agent.Health;

            // Example: health 80 with a limit of 100 becomes 130, is clamped to 100, and the
            // message reports 20 hp.
            agent.Health += 50;
            if (agent.Health > agent.HealthLimit)
                agent.Health = agent.HealthLimit;

            InformationManager.DisplayMessage(new InformationMessage($"What Pain! {_mission.MainAgent.Health - prevHealth} hp"));

            // Keeps the displayed count in step with the roster decrement above.
            PoppyAmount -= 1;

            var sound = SoundEvent.CreateEvent(_soundIndex, _mission.Scene);
            sound.SetPosition(_mission.MainAgent.Position);
            sound.Play();
        }
    }
}
