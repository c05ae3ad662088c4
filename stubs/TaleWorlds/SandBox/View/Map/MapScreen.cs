// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using SandBox.GauntletUI.Map;
using SandBox.ViewModelCollection.Nameplate;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Engine;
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

        // The parties whose steps sounded in the last frame that time ran.
        public HashSet<MobileParty> StepSoundParties { get; } = new HashSet<MobileParty>();

        public void FastMoveCameraToPosition(Vec2 target)
        {
            CameraPosition = target;
        }

        /// <summary>
        /// This stub only records the party. The game plays the party's step sounds on the map.
        /// </summary>
        public void StepSounds(MobileParty party)
        {
            StepSoundParties.Add(party);
        }

        private readonly Dictionary<MobileParty, (PartyVisual Visual, PartyNameplateVM Nameplate)> _parties = new Dictionary<MobileParty, (PartyVisual, PartyNameplateVM)>();

        public PartyVisual GetPartyVisual(MobileParty party)
        {
            return _parties.TryGetValue(party, out var shown) ? shown.Visual : null;
        }

        // Each frame the map shows every party: its visual at the map's height, its nameplate, and
        // its steps while time runs.
        protected override void OnFrameTick(float dt)
        {
            var mapScene = (MapScene)Campaign.Current.MapSceneWrapper;
            if (dt > 0f)
            {
                StepSoundParties.Clear();
            }
            foreach (MobileParty party in MobileParty.All.Where(p => p.IsActive).ToList())
            {
                if (!_parties.TryGetValue(party, out var shown))
                {
                    shown = _parties[party] = (new PartyVisual(party.Party, GameEntity.CreateEmpty(mapScene.Scene)), new PartyNameplateVM(party));
                }
                shown.Visual.TickMobilePartyVisual(dt);
                if (mapScene.Scene != null)
                {
                    float height = 0f;
                    mapScene.GetHeightAtPoint(party.Position2D, ref height);
                    MatrixFrame frame = MatrixFrame.Identity;
                    frame.origin = party.Position2D.ToVec3(height);
                    shown.Visual.StrategicEntity.SetFrame(ref frame);
                }
                if (dt > 0f)
                {
                    StepSounds(party);
                }
                shown.Nameplate.RefreshBinding();
                shown.Nameplate.RefreshDynamicProperties(false);
            }
        }
    }
}
