// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Actions;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class FactionDiscontinuationCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, DailyTickClan);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // A clan that can be discontinued is destroyed.
        private void DailyTickClan(Clan clan)
        {
            if (!clan.IsEliminated && CanClanBeDiscontinued(clan))
            {
                DestroyClanAction.Apply(clan);
                System.Console.WriteLine("[clan] " + clan.Name + " is discontinued");
            }
        }

        // A clan with no kingdom and no fief is discontinued, unless it is the player's, a bandit or a minor faction.
        private bool CanClanBeDiscontinued(Clan clan)
        {
            return clan != Clan.PlayerClan && !clan.IsBanditFaction && !clan.IsMinorFaction && clan.Kingdom == null && clan.Fiefs.Count == 0;
        }
    }
}
