// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public static class BattleSideEnumExtensions
    {
        public static BattleSideEnum GetOppositeSide(this BattleSideEnum side)
        {
            switch (side)
            {
                case BattleSideEnum.Attacker:
                    return BattleSideEnum.Defender;
                case BattleSideEnum.Defender:
                    return BattleSideEnum.Attacker;
                default:
                    return BattleSideEnum.None;
            }
        }
    }
}
