// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public class BehaviorCharge : BehaviorComponent
    {
        public BehaviorCharge(Formation formation)
            : base(formation)
        {
        }
    }
}
