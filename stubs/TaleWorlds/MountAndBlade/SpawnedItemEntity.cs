// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public class SpawnedItemEntity : MissionObject
    {
        public SpawnedItemEntity(MissionWeapon weapon, Mission.WeaponSpawnFlags spawnFlags)
        {
            WeaponCopy = weapon;
            SpawnFlags = spawnFlags;
        }

        public MissionWeapon WeaponCopy { get; }

        public Mission.WeaponSpawnFlags SpawnFlags { get; }
    }
}
