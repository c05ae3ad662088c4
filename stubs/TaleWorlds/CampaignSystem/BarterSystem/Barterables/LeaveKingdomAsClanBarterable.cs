// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.BarterSystem.Barterables
{
    public class LeaveKingdomAsClanBarterable : Barterable
    {
        public LeaveKingdomAsClanBarterable(Hero owner, PartyBase ownerParty)
            : base(owner, ownerParty)
        {
        }

        public override void Apply()
        {
            ChangeKingdomAction.ApplyByLeaveWithRebellionAgainstKingdom(OriginalOwner.Clan, true);
        }
    }
}
