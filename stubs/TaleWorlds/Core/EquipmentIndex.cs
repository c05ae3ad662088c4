// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public enum EquipmentIndex
    {
        None = -1,
        WeaponItemBeginSlot = 0,
        Weapon0 = 0,
        Weapon1 = 1,
        Weapon2 = 2,
        Weapon3 = 3,
        ExtraWeaponSlot = 4,
        NumAllWeaponSlots = 5,
        Head = 5,
        Body = 6,
        Leg = 7,
        Gloves = 8,
        Cape = 9,
        ArmorItemEndSlot = 10,
        Horse = 10,
        HorseHarness = 11,
        NumEquipmentSetSlots = 12
    }
}
