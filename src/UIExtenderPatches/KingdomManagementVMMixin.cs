/*
 * Gives the kingdom management screen a localized label, a hint and a command for storyline wars.
 * The command opens the storyline wars popup.
 */
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.ViewModels;
using TaleWorlds.CampaignSystem.ViewModelCollection.KingdomManagement;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.UIExtenderPatches
{
    [ViewModelMixin]
    internal class KingdomManagementVMMixin : BaseViewModelMixin<KingdomManagementVM>
    {
        public KingdomManagementVMMixin(KingdomManagementVM vm) : base(vm)
        {
        }

        [DataSourceProperty]
        public string StorylineWarsText => new TextObject("{=ROTf3v0uKRs}Storyline Wars").ToString();

        [DataSourceProperty]
        public HintViewModel StorylineWarsHint => new(new TextObject("{=ROTp0ZyaSKr}View and edit wars related to the Game of Thrones storyline."));

        [DataSourceMethod]
        public void EditStorylineWars()
		{
            SubModule.StorylinePopupManager.ShowStorylineWarsPopup();
		}
    }
}
