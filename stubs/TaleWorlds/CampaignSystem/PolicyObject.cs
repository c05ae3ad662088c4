// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class PolicyObject : MBObjectBase
    {
    }
}
