// Small replacement for UIExtenderEx: where a prefab extension's XML goes relative to the node its XPath selects.
namespace Bannerlord.UIExtenderEx.Prefabs2
{
    public enum InsertType
    {
        Prepend,
        Append,
        Child
    }
}
