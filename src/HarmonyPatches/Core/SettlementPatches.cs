/*
 * When Settlement.OwnerClan is read and has no owner, a castle whose map faction matches any
 * bandit clan's map faction gets that map faction, cast to Clan, as its owner.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.LinQuick;

namespace ROT.HarmonyPatches.Core
{
    class SettlementPatches
    {
        [HarmonyPatch(typeof(Settlement), nameof(Settlement.OwnerClan), MethodType.Getter)]
        public class SettlementOwnerClanGetter
        {
            [HarmonyPostfix]
            public static void Postfix(Settlement __instance, ref Clan __result)
            {
                if (__result == null && __instance.IsCastle && Clan.BanditFactions.AnyQ(c => c.MapFaction == __instance.MapFaction))
                    __result = (Clan)__instance.MapFaction;
            }
        }
    }
}
