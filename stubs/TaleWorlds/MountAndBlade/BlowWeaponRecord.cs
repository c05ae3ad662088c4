// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public struct BlowWeaponRecord
    {
        public ItemObject ItemFromWeaponKind;
        public WeaponComponentData WeaponComponentData;
        public WeaponFlags WeaponFlags;
        public int AffectorWeaponSlotOrMissileIndex;
        public int WeaponAttachBoneIndex;
        public bool IsMissile;

        public void FillAsMeleeBlow(ItemObject item, WeaponComponentData weaponComponentData, int affectorWeaponSlot = -1, int weaponAttachBoneIndex = -1)
        {
            ItemFromWeaponKind = item;
            WeaponComponentData = weaponComponentData;
            WeaponFlags = weaponComponentData?.WeaponFlags ?? default(WeaponFlags);
            AffectorWeaponSlotOrMissileIndex = affectorWeaponSlot;
            WeaponAttachBoneIndex = weaponAttachBoneIndex;
            IsMissile = false;
        }
    }
}
