/*
 * Places campaign-defined easter-egg weapons in a mission and reports back to the campaign
 * behavior when the player picks one up. AfterStart spawns the weapons for the current location
 * and remembers their items. It then hooks the pickup event, which reports the find for that
 * location.
 */
using ROT.CampaignBehaviors;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
    internal class EasterWeaponSpawner : MissionLogic
    {
        private ROTEasterEggWeapons _easterEggWeaponsBehavior;

        private readonly List<ItemObject> _weapons = new();

        public override void AfterStart()
        {
            base.AfterStart();

            _easterEggWeaponsBehavior = Campaign.Current.GetCampaignBehavior<ROTEasterEggWeapons>();
            // Nothing spawns outside a campaign mission or when the campaign behavior is not
            // registered.
            if (_easterEggWeaponsBehavior is null || CampaignMission.Current is null) return;

            var spawnedWeapon = false;

            foreach (var item in _easterEggWeaponsBehavior.GetWeapons(CampaignMission.Current.Location))
            {
                // The frame is built with Item3 as the rotation and Item2 as the origin. Item1 is
                // the item to spawn.
                var matrixFrame = new MatrixFrame(item.Item3, item.Item2);
                var weapon = new MissionWeapon(item.Item1, null, null);
                Mission.Current.SpawnWeaponWithNewEntity(ref weapon, Mission.WeaponSpawnFlags.WithPhysics, matrixFrame);

                spawnedWeapon = true;
                // Spawned items are remembered so the pickup handler reacts only to these items
                // and ignores ordinary drops.
                _weapons.Add(item.Item1);
            }

            // The pickup handler is subscribed only when at least one weapon was spawned.
            if (!spawnedWeapon)
            {
                return;
            }

            Mission.OnItemPickUp += (agent, item) =>
            {
                // Only the main agent's pickups count. The item is matched by its ItemObject, so
                // any copy of the same item triggers FindWeapon.
                if (agent == Mission.MainAgent && _weapons.Contains(item.WeaponCopy.Item))
                {
                    _easterEggWeaponsBehavior.FindWeapon(CampaignMission.Current.Location, item.WeaponCopy.Item);
                }
            };
        }
    }
}
