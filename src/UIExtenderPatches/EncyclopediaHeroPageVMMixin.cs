/*
 * Adds a Send Raven action to the encyclopedia page of a hero. It exposes the action label, a
 * cost, whether the raven can be sent and a hint that carries the reason it cannot. Availability
 * is recomputed on each page refresh and again right after a raven is sent.
 */
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.ViewModels;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.UIExtenderPatches
{
    /// <summary>
    /// The mixin is tied to RefreshValues, so OnRefresh follows that method's refreshes.
    /// </summary>
    [ViewModelMixin(nameof(EncyclopediaHeroPageVM.RefreshValues))]
    internal sealed class EncyclopediaHeroPageVMMixin : BaseViewModelMixin<EncyclopediaHeroPageVM>
    {
        private readonly Hero? _hero;

        private int _sendRavenCost = 0;
        private bool _isRavenAvailable;
        private HintViewModel _sendRavenHint;

        public EncyclopediaHeroPageVMMixin(EncyclopediaHeroPageVM vm) : base(vm)
        {
            // Pages for clans, settlements and other non-hero objects leave this null, and
            // OnRefresh then skips all raven work.
            _hero = vm.Obj as Hero;
            SendRavenActionName = _TSendRavenText.ToString();
            // The setting is read once, when the page is built. Later changes appear only on a
            // newly opened page.
            _sendRavenCost = ROTSettings.SendRavenGoldCost;
            // Triggers a refresh of the page as soon as it is built.
            vm.RefreshValues();
        }

        public override void OnRefresh()
        {
            if (_hero == null)
            {
                return;
            }

            UpdateIsRavenAvailable();
        }

        [DataSourceMethod]
        public void SendRaven()
        {
            if (SubModule.RavenBehavior != null)
            {
                // Nothing is sent when the raven behavior is absent, but availability is still
                // refreshed.
                SubModule.RavenBehavior.SendRaven(_hero);
            }

            // Re-checks availability after sending so the button and hint reflect the new state.
            OnRefresh();
        }

        [DataSourceProperty]
        public int SendRavenCost
        {
            get => _sendRavenCost;
            set
            {
                // Change notifications fire only on a real change, which avoids redundant
                // rebinding.
                if (value != _sendRavenCost)
                {
                    _sendRavenCost = value;
                    OnPropertyChangedWithValue(value);
                }
            }
        }

        [DataSourceProperty]
        public bool IsRavenAvailable
        {
            get => _isRavenAvailable;
            set
            {
                if (value != _isRavenAvailable)
                {
                    _isRavenAvailable = value;
                    OnPropertyChangedWithValue(value);
                }
            }
        }

        private void UpdateIsRavenAvailable()
        {
            // The error text is used only when sending is blocked. Otherwise the hint is replaced
            // with an empty one.
            IsRavenAvailable = Ravens.RavenManager.CanSendRavenWithCost(_hero, out var error);
            SendRavenHint = IsRavenAvailable ? new HintViewModel() : new HintViewModel(error);
        }

        [DataSourceProperty]
        public string SendRavenActionName { get; }

		[DataSourceProperty]
		public HintViewModel SendRavenHint
		{
			get => _sendRavenHint;
			set
			{
				if (value != _sendRavenHint)
				{
					_sendRavenHint = value;
					OnPropertyChangedWithValue(value);
				}
			}
		}

        /// <summary>
        /// Localized label, built once and shared by every page.
        /// </summary>
        private static readonly TextObject _TSendRavenText = new("{=ROT1UkczAjm5}Send Raven");
    }
}
