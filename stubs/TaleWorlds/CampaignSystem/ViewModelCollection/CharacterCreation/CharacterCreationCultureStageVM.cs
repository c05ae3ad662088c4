// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.CharacterCreation
{
    public class CharacterCreationCultureStageVM : ViewModel
    {
        public CharacterCreationCultureVM SelectedCulture { get; private set; }

        public void OnCultureSelection(CharacterCreationCultureVM selectedCulture)
        {
            if (SelectedCulture != null)
            {
                SelectedCulture.IsSelected = false;
            }
            selectedCulture.IsSelected = true;
            SelectedCulture = selectedCulture;
            InitializePlayersFaceKeyAccordingToCultureSelection(selectedCulture);
        }

        private void InitializePlayersFaceKeyAccordingToCultureSelection(CharacterCreationCultureVM selectedCulture)
        {
            FaceKeyCulture = selectedCulture.Culture;
        }

        public CultureObject FaceKeyCulture { get; private set; }
    }
}
