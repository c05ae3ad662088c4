// Small replacement for UIExtenderEx: marks the property giving the XML file a prefab extension inserts.
using System;

namespace Bannerlord.UIExtenderEx.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class PrefabExtensionFileNameAttribute : Attribute
    {
    }
}
