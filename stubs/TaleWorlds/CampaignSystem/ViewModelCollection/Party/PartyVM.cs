// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Party
{
    public class PartyVM : ViewModel
    {
        public PartyCharacterVM CurrentCharacter { get; set; }

        public void ExecuteExecution()
        {
            Hero hero = CurrentCharacter?.Character?.HeroObject;
            if (hero != null)
            {
                KillCharacterAction.ApplyByExecution(hero, Hero.MainHero);
            }
        }
    }
}
