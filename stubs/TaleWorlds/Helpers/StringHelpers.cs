// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;

namespace Helpers
{
    public static class StringHelpers
    {
        /// <summary>
        /// Only the NAME variable is set here, while the game fills in further character variables.
        /// </summary>
        public static TextObject SetCharacterProperties(string tag, CharacterObject character, TextObject parent = null, bool isRepeatable = false)
        {
            var properties = new TextObject(character?.Name?.ToString() ?? "");
            properties.SetTextVariable("NAME", character?.Name ?? TextObject.Empty);
            if (parent != null)
            {
                parent.SetTextVariable(tag, properties);
            }
            else
            {
                MBTextManager.SetTextVariable(tag, properties);
            }
            return properties;
        }
    }
}
