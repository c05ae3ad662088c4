// Small replacement for UIExtenderEx: marks a mixin and names the view model method after which it refreshes.
using System;

namespace Bannerlord.UIExtenderEx.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewModelMixinAttribute : Attribute
    {
        public ViewModelMixinAttribute()
        {
        }

        public ViewModelMixinAttribute(string refreshMethodName)
        {
            RefreshMethodName = refreshMethodName;
        }

        public string RefreshMethodName { get; } = "RefreshValues";
    }
}
