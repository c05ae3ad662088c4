// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.CharacterCreation
{
    public class CharacterCreationCultureVM : ViewModel
    {
        public CharacterCreationCultureVM(CultureObject culture)
        {
            Culture = culture;
        }

        public CultureObject Culture { get; }

        public bool IsSelected { get; set; }
    }
}
