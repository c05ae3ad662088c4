// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus.GameMenuInitializationHandlers
{
    public class DefaultEncounter
    {
        [GameMenuInitializationHandler("encounter")]
        private static void game_menu_encounter_on_init(MenuCallbackArgs args)
        {
            MBTextManager.SetTextVariable("ENCOUNTER_TEXT", new TextObject("{=!}A battle has begun."));
        }
    }
}
