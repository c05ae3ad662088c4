// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Library;

namespace SandBox.ViewModelCollection.Nameplate
{
    public class PartyNameplateVM : ViewModel
    {
        private int _latestTotalCount;
        private string _countBind;

        public PartyNameplateVM(MobileParty party)
        {
            Party = party;
            RefreshBinding();
            RefreshDynamicProperties(true);
        }

        public MobileParty Party { get; }

        public bool IsMainParty { get; set; }

        public bool IsVisibleOnMap { get; set; }

        public string Count => _countBind;

        public void RefreshBinding()
        {
            IsMainParty = Party.IsMainParty;
            IsVisibleOnMap = Party.IsActive;
        }

        public void RefreshDynamicProperties(bool forceUpdate)
        {
            int totalCount = Party.MemberRoster.TotalManCount;
            if (forceUpdate || totalCount != _latestTotalCount)
            {
                _latestTotalCount = totalCount;
                _countBind = totalCount.ToString();
            }
        }
    }
}
