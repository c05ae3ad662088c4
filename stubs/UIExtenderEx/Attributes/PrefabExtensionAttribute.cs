// Small replacement for UIExtenderEx: names the movie and the XPath a prefab extension patches.
using System;

namespace Bannerlord.UIExtenderEx.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PrefabExtensionAttribute : Attribute
    {
        public PrefabExtensionAttribute(string movie, string xpath)
        {
            Movie = movie;
            XPath = xpath;
        }

        public string Movie { get; }

        public string XPath { get; }
    }
}
