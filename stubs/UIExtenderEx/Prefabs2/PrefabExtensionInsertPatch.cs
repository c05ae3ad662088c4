// Small replacement for UIExtenderEx: a prefab extension that inserts the XML of its file at its XPath.
namespace Bannerlord.UIExtenderEx.Prefabs2
{
    public abstract class PrefabExtensionInsertPatch
    {
        public abstract InsertType Type { get; }

        // Position among the target's children for InsertType.Child; past the end appends.
        public virtual int Index => int.MaxValue;
    }
}
