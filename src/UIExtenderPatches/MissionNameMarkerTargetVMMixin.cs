using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.ViewModels;
using SandBox.ViewModelCollection.Missions.NameMarker;

namespace ROT.UIExtenderPatches
{
    /// <summary>
    /// Tied to quest status updates. After each update, quest markers are stripped from characters
    /// that are not heroes.
    /// </summary>
    [ViewModelMixin(nameof(MissionNameMarkerTargetVM.UpdateQuestStatus))]
    internal class MissionNameMarkerTargetVMMixin : BaseViewModelMixin<MissionNameMarkerTargetVM>
    {
        private readonly MissionNameMarkerTargetVM _vm;

        public MissionNameMarkerTargetVMMixin(MissionNameMarkerTargetVM vm) : base(vm)
        {
            _vm = vm;
        }

        public override void OnRefresh()
        {
            base.OnRefresh();

            // Comparing with false leaves the quests untouched when the target agent or its
            // character is null. Only a known non-hero is cleared.
            if (_vm.TargetAgent?.Character?.IsHero == false)
            {
                _vm.Quests.Clear();
            }
        }
    }
}
