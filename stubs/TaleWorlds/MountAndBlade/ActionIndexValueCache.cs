// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public struct ActionIndexValueCache
    {
        public static readonly ActionIndexValueCache act_none = new ActionIndexValueCache("act_none");

        public ActionIndexValueCache(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
