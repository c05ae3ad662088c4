// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Party
{
    public class PartyVM : ViewModel
    {
        // The party screen's lists: the main party's troops and its prisoners (who can be executed).
        public PartyVM()
        {
            foreach (TroopRosterElement element in PartyBase.MainParty.MemberRoster.GetTroopRoster())
            {
                MainPartyTroops.Add(new PartyCharacterVM(this, element.Character) { IsExecutable = false });
            }
            foreach (TroopRosterElement element in PartyBase.MainParty.PrisonRoster.GetTroopRoster())
            {
                MainPartyPrisoners.Add(new PartyCharacterVM(this, element.Character));
            }
        }

        public MBBindingList<PartyCharacterVM> MainPartyTroops { get; } = new MBBindingList<PartyCharacterVM>();

        public MBBindingList<PartyCharacterVM> MainPartyPrisoners { get; } = new MBBindingList<PartyCharacterVM>();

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
