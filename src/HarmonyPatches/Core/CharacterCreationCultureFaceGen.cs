/*
 * Runs after the culture stage has set the player's face key. If the selected culture defines a
 * body key, that key replaces the player's appearance. The player's culture is then set to the
 * selection.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection.CharacterCreation;
using TaleWorlds.Core;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class CharacterCreationCultureFaceGen
{
	[HarmonyPostfix]
	[HarmonyPatch(typeof(CharacterCreationCultureStageVM), "InitializePlayersFaceKeyAccordingToCultureSelection")]
	private static void Postfix(CharacterCreationCultureVM selectedCulture)
	{
		// A culture without a key leaves both the face and the player's culture unchanged.
		if (string.IsNullOrEmpty(selectedCulture.Culture.BodyPropertiesValue))
		{
			return;
		}

		// Wraps the key in body-properties XML with a fixed age of 25.84 and weight and build of
		// 0.5; if parsing fails, the appearance is kept, but the culture is still assigned.
		string text = "<BodyProperties version='4' age='25.84' weight='0.5000' build='0.5000'  key='" + selectedCulture.Culture.BodyPropertiesValue + "'/>";
		if (BodyProperties.FromString(text, out BodyProperties bodyProperties))
		{
			CharacterObject.PlayerCharacter.UpdatePlayerCharacterBodyProperties(bodyProperties, CharacterObject.PlayerCharacter.Race, CharacterObject.PlayerCharacter.IsFemale);
		}

		CharacterObject.PlayerCharacter.Culture = selectedCulture.Culture;
	}
}
