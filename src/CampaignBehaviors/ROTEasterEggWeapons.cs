/*
 * Places a fixed set of weapons in settlement scenes and tracks which ones the player has picked
 * up. At session launch it builds the list of placements, each a location, item, position and
 * rotation. GetWeapons returns a location's placements minus the items recorded in _found, and
 * FindWeapon records a pickup and gives the item to the main party. Only _found is saved, so
 * placements are rebuilt every session while pickups persist across loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace ROT.CampaignBehaviors
{
    internal class ROTEasterEggWeapons : CampaignBehaviorBase
    {
        #region Properties

        /// <summary>
        /// Not saved; it is filled again at each session launch.
        /// </summary>
        private readonly List<(Location, ItemObject, Vec3, Mat3)> _easterEggWeapons =
            new List<(Location, ItemObject, Vec3, Mat3)>();

        /// <summary>
        /// Items already picked up, keyed by location; it is saved through SyncData so found
        /// weapons stay hidden after a load.
        /// </summary>
        private Dictionary<Location, List<ItemObject>> _found =
            new Dictionary<Location, List<ItemObject>>();

        #endregion Properties

        #region Methods

        public override void RegisterEvents()
        {
            // Non-serialized listener, so it is registered again on each load and the placement
            // list is rebuilt.
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            // Winterfell
            var location = ROTSettlements.Winterfell.LocationComplex.GetLocationWithId("center");
            var item = MBObjectManager.Instance.GetObject<ItemObject>("stark_sword_1");
            var vec = new Vec3(704, 734, 68);
            var angle = new Vec3(0, 0, 90);
            // The angle vector is passed as the forward direction of the rotation matrix.
            var frame = Mat3.CreateMat3WithForward(ref angle);
            _easterEggWeapons.Add((location, item, vec, frame));

            location = ROTSettlements.Winterfell.LocationComplex.GetLocationWithId("center");
            item = MBObjectManager.Instance.GetObject<ItemObject>("ranseur");
            vec = new Vec3(698, 718, 50);
            angle = new Vec3(0, 0, 0);
            frame = Mat3.CreateMat3WithForward(ref angle);
            _easterEggWeapons.Add((location, item, vec, frame));

            location = ROTSettlements.CastleBlack.LocationComplex.GetLocationWithId("center");
            item = MBObjectManager.Instance.GetObject<ItemObject>("woodland_longbow");
            vec = new Vec3(881, 945, 1);
            angle = new Vec3(0, 0, 90);
            frame = Mat3.CreateMat3WithForward(ref angle);
            _easterEggWeapons.Add((location, item, vec, frame));

            location = ROTSettlements.TheWall.LocationComplex.GetLocationWithId("center");
            item = MBObjectManager.Instance.GetObject<ItemObject>("weirwood_bow");
            vec = new Vec3(748, 1426, 14);
            angle = new Vec3(0, 0, 90);
            frame = Mat3.CreateMat3WithForward(ref angle);
            _easterEggWeapons.Add((location, item, vec, frame));
        }

        internal List<(ItemObject, Vec3, Mat3)> GetWeapons(Location location)
        {
            // Both Winterfell entries share the "center" location. If stark_sword_1 is in _found
            // for it, only the ranseur placement is returned.
            return (from w in _easterEggWeapons.Where(w => w.Item1 == location)
                where !_found.ContainsKey(w.Item1) || !_found[w.Item1].Contains(w.Item2)
                select (w.Item2, w.Item3, w.Item4)).ToList();
        }

        internal void FindWeapon(Location location, ItemObject item)
        {
            if (!_found.ContainsKey(location))
            {
                _found.Add(location, new List<ItemObject>());
            }

            // Prevents duplicate records, but the item is still added to the inventory on every
            // call.
            if (!_found[location].Contains(item))
            {
                _found[location].Add(item);
            }

            MobileParty.MainParty.ItemRoster.AddToCounts(item, 1);
            InformationManager.DisplayMessage(new InformationMessage(item.Name + " added to your inventory."));
        }

        internal bool IsFound(string item)
        {
            // Matches by string id across all locations, so an item found anywhere counts as
            // found.
            return _found.Any(l => l.Value.Any(i => i.StringId == item));
        }

        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_found", ref _found);
        }

        #endregion Methods
    }
}
