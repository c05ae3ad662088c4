// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public static class CampaignUIHelper
    {
        // What the party is doing, and towards what.
        public static string GetMobilePartyBehaviorText(MobileParty party)
        {
            string target = (party.TargetParty?.Name ?? party.TargetSettlement?.Name)?.ToString();
            if (party.BesiegedSettlement != null)
            {
                return "Besieging " + party.BesiegedSettlement.Name;
            }
            switch (party.DefaultBehavior)
            {
                case AiBehavior.EngageParty:
                    return "Engaging " + target;
                case AiBehavior.BesiegeSettlement:
                    return "Going to besiege " + target;
                case AiBehavior.GoToSettlement:
                    return party.CurrentSettlement != null ? "Waiting in " + party.CurrentSettlement.Name : "Travelling to " + target;
                case AiBehavior.EscortParty:
                    return "Following " + target;
                case AiBehavior.PatrolAroundPoint:
                    return "Patrolling around " + target;
                default:
                    return "Holding";
            }
        }

        public static CharacterCode GetCharacterCode(CharacterObject character, bool useCivilian = false)
        {
            // useCivilian is ignored in this stub, unlike the game's helper, which builds a hero's
            // code from civilian equipment when it is set.
            return CharacterCode.CreateFrom(character);
        }
    }
}
