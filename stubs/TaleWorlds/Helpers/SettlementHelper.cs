// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace Helpers
{
    public static class SettlementHelper
    {
        public static Settlement FindNearestVillage(Func<Settlement, bool> condition = null, IMapPoint toMapPoint = null)
        {
            return FindNearest(s => s.IsVillage && (condition == null || condition(s)), toMapPoint);
        }

        public static Settlement FindNearestTown(Func<Settlement, bool> condition = null, IMapPoint toMapPoint = null)
        {
            return FindNearest(s => s.IsTown && (condition == null || condition(s)), toMapPoint);
        }

        public static Settlement FindNearestHideout(Func<Settlement, bool> condition = null, IMapPoint toMapPoint = null)
        {
            return FindNearest(s => s.IsHideout && (condition == null || condition(s)), toMapPoint);
        }

        public static Settlement FindNearestFortification(Func<Settlement, bool> condition = null, IMapPoint toMapPoint = null)
        {
            return FindNearest(s => s.IsFortification && (condition == null || condition(s)), toMapPoint);
        }

        public static Settlement FindRandomSettlement(Func<Settlement, bool> condition = null)
        {
            var candidates = Settlement.All.Where(s => condition == null || condition(s)).ToList();
            return candidates.Count == 0 ? null : candidates[MBRandom.RandomInt(candidates.Count)];
        }

        private static Settlement FindNearest(Func<Settlement, bool> condition, IMapPoint toMapPoint)
        {
            IMapPoint from = toMapPoint ?? (IMapPoint)TaleWorlds.CampaignSystem.Party.MobileParty.MainParty;
            Settlement nearest = null;
            float best = float.MaxValue;
            foreach (Settlement settlement in Settlement.All)
            {
                if (settlement == from || !condition(settlement))
                {
                    continue;
                }
                float dx = settlement.Position2D.x - (from?.Position2D.x ?? 0f);
                float dy = settlement.Position2D.y - (from?.Position2D.y ?? 0f);
                // Distance here is the squared straight line between Position2D values, and when
                // there is neither a map point nor a main party it is measured from (0, 0); the
                // game measures through its map distance model instead.
                float distance = dx * dx + dy * dy;
                if (distance < best)
                {
                    best = distance;
                    nearest = settlement;
                }
            }
            return nearest;
        }
    }
}
