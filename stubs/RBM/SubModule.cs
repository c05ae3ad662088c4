// Plain stand-in for RBM, another module of the host game that players load before this one: only its
// SubModule, the type the module looks up by name to know that RBM is loaded. It does nothing itself.
using TaleWorlds.MountAndBlade;

namespace RBM
{
    public class SubModule : MBSubModuleBase
    {
    }
}
