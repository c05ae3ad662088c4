// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.GameMenus;

namespace TaleWorlds.CampaignSystem.GameState
{
    public class MapState : TaleWorlds.Core.GameState
    {
        // Back on the map (a mission has ended): the menu set to open next opens.
        protected override void OnActivate()
        {
            GameMenuManager manager = Campaign.Current?.GameMenuManager;
            string nextMenu = manager?.NextMenu;
            if (nextMenu != null)
            {
                manager.SetNextMenu(null);
                GameMenu.SwitchToMenu(nextMenu);
            }
        }
    }
}
