// Small replacement for MCM's settings API: global settings described by attributes on their properties.
namespace MCM.Abstractions.Base.Global
{
    public abstract class AttributeGlobalSettings<T> : GlobalSettings<T> where T : GlobalSettings, new()
    {
    }
}
