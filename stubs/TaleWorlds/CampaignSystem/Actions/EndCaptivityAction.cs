// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class EndCaptivityAction
    {
        public static void ApplyByEscape(Hero character, Hero facilitator = null)
        {
            ApplyInternal(character, EndCaptivityDetail.ReleasedByEscape, facilitator);
        }

        public static void ApplyByReleasedAfterBattle(Hero character)
        {
            ApplyInternal(character, EndCaptivityDetail.ReleasedAfterBattle, null);
        }

        public static void ApplyByReleasedByChoice(Hero character, Hero facilitator = null)
        {
            ApplyInternal(character, EndCaptivityDetail.ReleasedByChoice, facilitator);
        }

        private static void ApplyInternal(Hero prisoner, EndCaptivityDetail detail, Hero facilitator)
        {
            if (prisoner == null || !prisoner.IsPrisoner)
            {
                return;
            }
            PartyBase captor = prisoner.PartyBelongedToAsPrisoner;
            captor?.PrisonRoster.RemoveTroop(prisoner.CharacterObject);
            prisoner.PartyBelongedToAsPrisoner = null;
            prisoner.ChangeState(Hero.CharacterStates.Active);
            CampaignEventDispatcher.Instance.OnHeroPrisonerReleased(prisoner, captor, captor?.MapFaction, detail);
        }
    }
}
