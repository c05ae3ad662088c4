// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.CampaignSystem.Settlements.Locations
{
    public class LocationComplex
    {
        private readonly List<Location> _locations = new List<Location>();

        public static LocationComplex Current => Settlement.CurrentSettlement?.LocationComplex;

        public IReadOnlyList<Location> Locations => _locations;

        public void AddLocation(Location location)
        {
            _locations.Add(location);
        }

        public Location GetLocationWithId(string id)
        {
            return _locations.FirstOrDefault(l => l.StringId == id);
        }
    }
}
