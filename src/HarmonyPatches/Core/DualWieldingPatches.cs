/*
 * Extends the inventory screen's information refresh to check where dual-wield weapons are placed.
 * It reads the first weapon usage of each of the four weapon slots: an offhand item belongs in the
 * first slot and a mainhand item in the second. When a rule is broken, the capacity-exceeded
 * warning text and hint are reused to show the problem and the Done button is disabled. Otherwise
 * the text and hint captured from an earlier refresh are put back.
 */
using HarmonyLib;
using JetBrains.Annotations;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.CampaignSystem.ViewModelCollection.Inventory;
using TaleWorlds.Localization;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class DualWieldingPatches
{
	/// <summary>
	/// Usage strings for the two halves of a dual-wield pair, compared against the usage of each
	/// slot's first weapon.
	/// </summary>
	private static readonly string _mainhandString = "dual_shield_thrust";
	private static readonly string _offhandString = "dual_shield";

	/// <summary>
	/// Captured from the screen before any dual-wield message is written, so the game's own warning
	/// text and hint can be restored once the layout is valid again.
	/// </summary>
	private static string? _playerSideCapacityExceededText;
	private static HintViewModel? _playerSideCapacityExceededHint;

	[HarmonyPostfix]
	[UsedImplicitly]
	[HarmonyPatch(typeof(SPInventoryVM), nameof(SPInventoryVM.RefreshInformationValues))]
	private static void RefreshInformationValues(SPInventoryVM __instance)
	{
		_playerSideCapacityExceededText ??= __instance.PlayerSideCapacityExceededText;
		_playerSideCapacityExceededHint ??= __instance.PlayerSideCapacityExceededHint;

		TextObject mainhandMessage = TextObject.Empty;
		TextObject mainhandHintMessage = TextObject.Empty;

		// An empty slot, missing item or missing weapon yields null, which matches neither usage
		// string.
		string? slotOneWeapon1Usage = __instance.CharacterWeapon1Slot?.ItemRosterElement.EquipmentElement.Item
			?.GetWeaponWithUsageIndex(0)?.ItemUsage;
		string? slotOneWeapon2Usage = __instance.CharacterWeapon2Slot?.ItemRosterElement.EquipmentElement.Item
			?.GetWeaponWithUsageIndex(0)?.ItemUsage;
		string? slotTwoWeapon1Usage = __instance.CharacterWeapon3Slot?.ItemRosterElement.EquipmentElement.Item
			?.GetWeaponWithUsageIndex(0)?.ItemUsage;
		string? slotTwoWeapon2Usage = __instance.CharacterWeapon4Slot?.ItemRosterElement.EquipmentElement.Item
			?.GetWeaponWithUsageIndex(0)?.ItemUsage;

		// The checks run in order and each later match overwrites the message, so a wrong-slot
		// error wins over a missing-partner error. For example, an offhand in slot two plus a
		// mainhand in slot three reports the offhand error.
		if (slotOneWeapon1Usage == _offhandString && slotOneWeapon2Usage != _mainhandString)
		{
			mainhandMessage = new TextObject(
				"{=ROTiS7q9jgU}No mainhand weapon equipped!"
			);
			mainhandHintMessage = new TextObject(
				"{=ROTpzvFIvm4}Dual wielded weapons can only be used with both a mainhand and offhand. Equip a mainhand weapon in the second weapon slot. Note: This doesn't mean a regular 1 handed weapon, it means a mainhand dual wield weapon, which you can craft at the smithy."
			);
		}

		if (slotOneWeapon2Usage == _mainhandString && slotOneWeapon1Usage != _offhandString)
		{
			mainhandMessage = new TextObject(
				"{=ROTRZHgrTF8}No offhand weapon equipped!"
			);
			mainhandHintMessage = new TextObject(
				"{=ROTzHJWFhCx}Dual wielded weapons can only be used with both a mainhand and offhand. Equip an offhand weapon in the first weapon slot. Note: This doesn't mean a regular 1 handed weapon, it means a offhand dual wield weapon, which you can craft at the smithy."
			);
		}

		if (slotOneWeapon1Usage == _mainhandString || slotTwoWeapon1Usage == _mainhandString ||
		    slotTwoWeapon2Usage == _mainhandString)
		{
			mainhandMessage = new TextObject(
				"{=ROTqWwcRe0m}Mainhand weapon in wrong slot!"
			);
			mainhandHintMessage = new TextObject(
				"{=ROTqbxydvoG}Mainhand weapons go in the second weapon slot."
			);
		}

		if (slotOneWeapon2Usage == _offhandString || slotTwoWeapon1Usage == _offhandString ||
		    slotTwoWeapon2Usage == _offhandString)
		{
			mainhandMessage = new TextObject(
				"{=ROTQvQGnI43}Offhand weapon in wrong slot!"
			);
			mainhandHintMessage = new TextObject(
				"{=ROTUUh5ROTO}Offhand weapons go in the first weapon slot."
			);
		}

		// An empty message means no rule was broken.
		if (!TextObject.IsNullOrEmpty(mainhandMessage))
		{
			__instance.PlayerEquipmentCountWarned = true;
			__instance.PlayerSideCapacityExceededText = mainhandMessage.ToString();
			__instance.PlayerSideCapacityExceededHint = new HintViewModel(mainhandHintMessage);
			// Blocks leaving the inventory while the layout is invalid.
			__instance.IsDoneDisabled = true;
		}
		else
		{
			__instance.PlayerSideCapacityExceededText = _playerSideCapacityExceededText;
			__instance.PlayerSideCapacityExceededHint = _playerSideCapacityExceededHint;
		}
	}
}
