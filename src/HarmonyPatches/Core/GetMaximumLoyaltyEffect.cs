/*
 * Four Harmony postfixes overwrite getters of the settlement loyalty model with fixed constants,
 * whatever the game computed. The low-security and different-culture-owner loyalty effects both
 * become -1. The thresholds for the rebellious state and for rebellion start become 15 and 10.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.Core;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch(
	typeof(DefaultSettlementLoyaltyModel),
	"LowSecurityLoyaltyEffect",
	MethodType.Getter)]
internal class DefaultLoyaltyPatch1
{
	public static void Postfix(ref float __result)
	{
		__result = -1f;
	}
}

[HarmonyPatch(
	typeof(DefaultSettlementLoyaltyModel),
	"RebellionStartLoyaltyThreshold",
	MethodType.Getter)]
internal class DefaultLoyaltyPatch2
{
	public static void Postfix(ref int __result)
	{
		// Lies below the rebellious-state threshold of 15, so falling loyalty crosses 15 first.
		__result = 10;
	}
}

[HarmonyPatch(
	typeof(DefaultSettlementLoyaltyModel),
	"RebelliousStateStartLoyaltyThreshold",
	MethodType.Getter)]
internal class DefaultLoyaltyPatch3
{
	public static void Postfix(ref int __result)
	{
		__result = 15;
	}
}

[HarmonyPatch(
	typeof(DefaultSettlementLoyaltyModel),
	"SettlementOwnerDifferentCultureLoyaltyEffect",
	MethodType.Getter)]
internal class DefaultLoyaltyPatch4
{
	public static void Postfix(ref float __result)
	{
		__result = -1f;
	}
}
