/*
 * Enriches inquiry list entries that stand for storyline wars with both faction names, each
 * leader's portrait showing the faction banner, start and end days, flavor text and a hint. It
 * also sets a war-or-peace icon flag and dims the portrait of a dead leader. Entries for anything
 * else, or wars missing a faction or leader, keep their normal text, and the added properties stay
 * at their defaults. All values are set once in the constructor, and these auto-properties raise
 * no change notifications.
 */
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.ViewModels;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.UIExtenderPatches
{
    [ViewModelMixin]
    internal class InquiryElementVMMixin : BaseViewModelMixin<InquiryElementVM>
    {
        private readonly InquiryElementVM _vm;

        public InquiryElementVMMixin(InquiryElementVM vm) : base(vm)
        {
            _vm = vm;

            // Both factions and both leaders must exist, because every later line dereferences
            // them.
            if (_vm.InquiryElement.Identifier is ROTStorylineWar war && war.Faction1?.Leader != null && war.Faction2?.Leader != null)
            {
                // The two names are joined without any separator.
                _vm.Text = war.Faction1.Name.ToString() + war.Faction2.Name.ToString();
                SWFaction1Name = war.Faction1.Name.ToString();
                SWFaction2Name = war.Faction2.Name.ToString();
                SWFaction1KingdomLeader = new HeroVM(war.Faction1.Leader, false);
                SWFaction2KingdomLeader = new HeroVM(war.Faction2.Leader, false);
                // The faction banners go onto the leaders' portrait view models, so each portrait
                // shows its faction's banner.
                SWFaction1KingdomLeader.ClanBanner_9 = new(BannerCode.CreateFrom(war.Faction1.Banner), true);
                SWFaction2KingdomLeader.ClanBanner_9 = new(BannerCode.CreateFrom(war.Faction2.Banner), true);
                // A day of zero or less is shown as the localized "None" instead of a number. The
                // End field follows the same rule.
                Start = war.StartDay > 0 ? war.StartDay.ToString() : new TextObject("{=koX9okuG}None").ToString();
                StartText = new TextObject("{=ROTEGnVUzo7}Start Day: ").ToString();
                End = war.EndDay > 0 ? war.EndDay.ToString() : new TextObject("{=koX9okuG}None").ToString();
                EndText = new TextObject("{=ROTx1Mb6bRA}End Day: ").ToString();
                FlavorText = war.FlavorText?.ToString();
                _vm.Hint = new HintViewModel(war.HintText);
                // The enforcement check drives both icons, and the reason it reports is discarded.
                // PeaceIcon is always the opposite of WarIcon.
                WarIcon = war.Enforced(out _);
                PeaceIcon = !WarIcon;
                // A dead leader gets -100 and a living one gets 0, each faction on its own.
                SaturationFactor1 = war.Faction1.Leader.IsDead ? -100 : 0;
                SaturationFactor2 = war.Faction2.Leader.IsDead ? -100 : 0;
                // The entry starts selected exactly when the war is enabled.
                _vm.IsSelected = war.IsEnabled;
            }
        }

        [DataSourceProperty]
        public string SWFaction1Name { get; set; }

        [DataSourceProperty]
        public string SWFaction2Name { get; set; }

        [DataSourceProperty]
        public HeroVM SWFaction1KingdomLeader { get; set; }

        [DataSourceProperty]
        public HeroVM SWFaction2KingdomLeader { get; set; }

        [DataSourceProperty]
        public ImageIdentifierVM SWFaction1KingdomBanner { get; set; }

        [DataSourceProperty]
        public ImageIdentifierVM SWFaction2KingdomBanner { get; set; }

        [DataSourceProperty]
        public string StartText { get; set; }

        [DataSourceProperty]
        public string Start { get; set; }

        [DataSourceProperty]
        public string EndText { get; set; }

        [DataSourceProperty]
        public string End { get; set; }

        [DataSourceProperty]
        public string FlavorText { get; set; }

        [DataSourceProperty]
        public bool WarIcon { get; set; }

        [DataSourceProperty]
        public bool PeaceIcon { get; set; }

        [DataSourceProperty]
        public int SaturationFactor1 { get; set; }

        [DataSourceProperty]
        public int SaturationFactor2 { get; set; }
    }
}
