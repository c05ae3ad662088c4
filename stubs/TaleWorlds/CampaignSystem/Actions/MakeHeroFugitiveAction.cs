// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class MakeHeroFugitiveAction
    {
        public static void Apply(Hero fugitive)
        {
            fugitive.PartyBelongedTo?.MemberRoster.RemoveTroop(fugitive.CharacterObject);
            fugitive.PartyBelongedTo = null;
            fugitive.PartyBelongedToAsPrisoner?.PrisonRoster.RemoveTroop(fugitive.CharacterObject);
            fugitive.PartyBelongedToAsPrisoner = null;
            fugitive.ChangeState(Hero.CharacterStates.Fugitive);
        }
    }
}
