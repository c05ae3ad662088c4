// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace SandBox.View.Map
{
    public class PartyVisual
    {
        private (string, GameEntityComponent) _cachedBannerComponent;

        public PartyVisual(PartyBase partyBase, GameEntity strategicEntity)
        {
            PartyBase = partyBase;
            StrategicEntity = strategicEntity;
            HumanAgentVisuals = new MBAgentVisuals(strategicEntity?.Scene);
        }

        public PartyBase PartyBase { get; }

        public GameEntity StrategicEntity { get; }

        public Vec2 Position { get; set; }

        public MBAgentVisuals HumanAgentVisuals { get; private set; }

        public MBAgentVisuals MountAgentVisuals { get; private set; }

        public MBAgentVisuals CaravanMountAgentVisuals { get; private set; }

        public void TickMobilePartyVisual(float realDt)
        {
            if (PartyBase.MobileParty != null)
            {
                Position = PartyBase.MobileParty.Position2D;
            }
            Banner banner = PartyBase.LeaderHero?.ClanBanner;
            string key = banner == null ? null : banner.Serialize() + "campaign_flag";
            if (key != null && _cachedBannerComponent.Item1 != key)
            {
                _cachedBannerComponent = (key, GetBannerOfCharacter(banner, "campaign_flag"));
            }
        }

        /// <summary>
        /// This stub ignores the banner and returns a plain copy of the named mesh, while the game
        /// builds a mesh for the given banner.
        /// </summary>
        private static MetaMesh GetBannerOfCharacter(Banner banner, string bannerMeshName)
        {
            return MetaMesh.GetCopy(bannerMeshName, true, false);
        }
    }
}
