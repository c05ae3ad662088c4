// Small replacement for UIExtenderEx: base of a mixin that adds data-source members to a host view model.
using System.Reflection;
using System.Runtime.CompilerServices;
using TaleWorlds.Library;

namespace Bannerlord.UIExtenderEx.ViewModels
{
    public abstract class BaseViewModelMixin<TViewModel> : IViewModelMixin where TViewModel : ViewModel
    {
        protected BaseViewModelMixin(TViewModel vm)
        {
            ViewModel = vm;
        }

        protected TViewModel ViewModel { get; }

        public virtual void OnRefresh()
        {
        }

        public virtual void OnFinalize()
        {
        }

        // Raises the view model's own change notification for a mixin member, when the view model has one.
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            for (System.Type type = ViewModel?.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod("OnPropertyChanged", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(string) }, null);
                if (method != null)
                {
                    method.Invoke(ViewModel, new object[] { propertyName });
                    return;
                }
            }
        }

        protected void OnPropertyChangedWithValue<TValue>(TValue value, [CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
