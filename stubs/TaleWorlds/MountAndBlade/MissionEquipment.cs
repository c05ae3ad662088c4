// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class MissionEquipment
    {
        private readonly MissionWeapon[] _weaponSlots = new MissionWeapon[5];

        public MissionEquipment()
        {
            for (int i = 0; i < _weaponSlots.Length; i++)
            {
                _weaponSlots[i] = MissionWeapon.Invalid;
            }
        }

        public MissionEquipment(Equipment spawnEquipment, Banner banner)
            : this()
        {
            SpawnEquipment = spawnEquipment;
            Banner = banner;
        }

        public Equipment SpawnEquipment { get; }

        public Banner Banner { get; }

        public MissionWeapon this[int index]
        {
            get => _weaponSlots[index];
            set => _weaponSlots[index] = value;
        }

        public MissionWeapon this[EquipmentIndex index]
        {
            get => _weaponSlots[(int)index];
            set => _weaponSlots[(int)index] = value;
        }
    }
}
