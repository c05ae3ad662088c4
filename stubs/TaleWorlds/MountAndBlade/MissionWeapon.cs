// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public struct MissionWeapon
    {
        public static readonly MissionWeapon Invalid = new MissionWeapon(null, null, null);

        public MissionWeapon(ItemObject item, ItemModifier itemModifier, Banner banner)
        {
            Item = item;
            ItemModifier = itemModifier;
            Banner = banner;
        }

        public ItemObject Item { get; }

        public ItemModifier ItemModifier { get; }

        public Banner Banner { get; }

        public bool IsEmpty => Item == null;
    }
}
