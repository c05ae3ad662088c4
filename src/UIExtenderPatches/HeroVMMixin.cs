/*
 * Adds an IsAlive binding to hero view models, the inverse of IsDead, so bindings can test for
 * living heroes directly.
 */
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.ViewModels;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Library;

namespace ROT.UIExtenderPatches
{
    [ViewModelMixin]
    internal class HeroVMMixin(HeroVM vm) : BaseViewModelMixin<HeroVM>(vm)
    {
        private readonly HeroVM _vm = vm;

        [DataSourceProperty]
        public bool IsAlive => !_vm.IsDead;
    }
}
