// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class AddHeroToPartyAction
    {
        public static void Apply(Hero hero, MobileParty party, bool showNotification = true)
        {
            hero.PartyBelongedTo?.MemberRoster.RemoveTroop(hero.CharacterObject);
            hero.PartyBelongedTo = party;
            hero.CurrentSettlement = party.CurrentSettlement;
            if (!party.MemberRoster.Contains(hero.CharacterObject))
            {
                party.MemberRoster.AddToCounts(hero.CharacterObject, 1);
            }
        }
    }
}
