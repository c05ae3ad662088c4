// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using SandBox.GauntletUI.Map;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.ScreenSystem;

namespace SandBox.View.Map
{
    [GameStateScreen(typeof(MapState))]
    public class MapScreen : ScreenBase
    {
        public MapScreen(MapState mapState)
        {
            MapState = mapState;
            Instance = this;
            MapNotificationView = new GauntletMapNotificationView();
        }

        public static MapScreen Instance { get; private set; }

        public MapState MapState { get; }

        public MapNotificationView MapNotificationView { get; }

        public Vec2 CameraPosition { get; private set; }

        public MobileParty LastStepSoundParty { get; private set; }

        public void FastMoveCameraToPosition(Vec2 target)
        {
            CameraPosition = target;
        }

        public void StepSounds(MobileParty party)
        {
            LastStepSoundParty = party;
        }
    }
}
