// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade.View.MissionViews;

namespace SandBox.View.Missions
{
    public class MissionSettlementPrepareView : MissionView
    {
        public bool IsOwnerBannerSet { get; private set; }

        public override void AfterStart()
        {
            base.AfterStart();
            SetOwnerBanner();
        }

        private void SetOwnerBanner()
        {
            IsOwnerBannerSet = true;
        }
    }
}
