// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public class FiringOrder
    {
        public enum RangedWeaponUsageOrderEnum
        {
            FireAtWill,
            HoldYourFire
        }

        public static readonly FiringOrder FiringOrderFireAtWill = new FiringOrder(RangedWeaponUsageOrderEnum.FireAtWill);

        public static readonly FiringOrder FiringOrderHoldYourFire = new FiringOrder(RangedWeaponUsageOrderEnum.HoldYourFire);

        private FiringOrder(RangedWeaponUsageOrderEnum order)
        {
            OrderEnum = order;
        }

        public RangedWeaponUsageOrderEnum OrderEnum { get; }
    }
}
