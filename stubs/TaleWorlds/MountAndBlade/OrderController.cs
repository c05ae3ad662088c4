// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public class OrderController
    {
        public OrderController(Mission mission, Team team, Agent owner)
        {
            Mission = mission;
            Team = team;
            Owner = owner;
        }

        public Mission Mission { get; }

        public Team Team { get; }

        public Agent Owner { get; set; }

        // The player's order to the team; the order is given with a gesture where gestures are on.
        public void SetOrder(OrderType orderType)
        {
            System.Console.WriteLine("[orders] " + Owner?.Character?.Name + " orders: " + orderType + (AreGesturesEnabled() ? ", with a gesture" : ""));
        }

        public bool AreGesturesEnabled()
        {
            return Owner != null && Owner.IsActive();
        }
    }
}
