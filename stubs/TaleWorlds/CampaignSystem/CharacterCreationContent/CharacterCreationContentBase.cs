// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.CharacterCreationContent
{
    public class CharacterCreationContentBase
    {
        private CultureObject _selectedCulture;

        public CultureObject GetSelectedCulture()
        {
            return _selectedCulture;
        }

        public void SetSelectedCulture(CultureObject culture)
        {
            _selectedCulture = culture;
        }
    }
}
