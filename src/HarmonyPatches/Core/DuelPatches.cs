/*
 * These patches apply while the current battle is the Night King battle tracked by
 * ROTDuelsBehavior and the Night King is undefeated. In that case the capture option is hidden,
 * and leaving is blocked once the duel is ready. Looting is also skipped by ending the encounter.
 */
using HarmonyLib;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Encounters;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class DuelPatches
{
	[HarmonyPostfix]
	[HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_capture_the_enemy_on_condition")]
	private static void Patch1(ref bool __result)
	{

		var currentBattle = PlayerEncounter.Battle;
		if (currentBattle != null && currentBattle == ROTDuelsBehavior.Instance.NKBattle && !ROTDuelsBehavior.Instance.nkDefeated)
		{
			__result = false;
		}
	}

	[HarmonyPostfix]
	[HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_leave_on_condition")]
	private static void Patch2(ref bool __result)
	{
		var currentBattle = PlayerEncounter.Battle;
		// Leaving stays possible until DuelNightKingReady returns true.
		if (currentBattle != null && currentBattle == ROTDuelsBehavior.Instance.NKBattle && !ROTDuelsBehavior.Instance.nkDefeated && ROTDuelsBehavior.DuelNightKingReady())
		{
			__result = false;
		}
	}

	[HarmonyPrefix]
	[HarmonyPatch(typeof(PlayerEncounter), "DoLootParty")]
	private static bool Patch3(ref PlayerEncounterState ____mapEventState)
	{
		var currentBattle = PlayerEncounter.Battle;
		if (currentBattle != null && currentBattle == ROTDuelsBehavior.Instance.NKBattle && !ROTDuelsBehavior.Instance.nkDefeated)
		{
			// Setting the state to End and returning false skips the original looting entirely.
			____mapEventState = PlayerEncounterState.End;
			return false;
		}

		return true;
	}
}
