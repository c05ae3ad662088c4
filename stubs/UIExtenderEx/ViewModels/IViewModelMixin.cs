// Small replacement for UIExtenderEx: what the extender calls on every mixin.
namespace Bannerlord.UIExtenderEx.ViewModels
{
    public interface IViewModelMixin
    {
        void OnRefresh();

        void OnFinalize();
    }
}
