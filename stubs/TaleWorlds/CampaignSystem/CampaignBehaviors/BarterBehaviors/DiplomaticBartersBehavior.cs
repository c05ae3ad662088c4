// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.BarterSystem.Barterables;
using TaleWorlds.CampaignSystem.ComponentInterfaces;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors
{
    public class DiplomaticBartersBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, DailyTickClan);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // Each day an AI clan with no kingdom weighs peace with the clans with no kingdom it fights,
        // and a barter with the kingdom whose ruler its leader likes best: a clan with no kingdom
        // joins it (a minor faction as mercenaries), a vassal defects to it.
        private void DailyTickClan(Clan clan)
        {
            if (clan == Clan.PlayerClan || clan.IsBanditFaction || clan.IsEliminated || clan.Leader == null)
            {
                return;
            }
            foreach (Clan enemy in clan.FactionsAtWarWith.OfType<Clan>().Where(c => c.Kingdom == null && clan.Kingdom == null && !c.IsBanditFaction && c != Clan.PlayerClan).ToList())
            {
                ConsiderPeace(clan, enemy);
            }
            Kingdom kingdom = Kingdom.All.Where(k => k != clan.Kingdom && !k.IsEliminated && k.Leader != null && k.Leader != clan.Leader)
                .OrderByDescending(k => clan.Leader.GetRelation(k.Leader)).FirstOrDefault();
            if (kingdom != null && clan.Kingdom == null)
            {
                if (clan.IsMinorFaction)
                {
                    ConsiderClanJoinAsMercenary(clan, kingdom);
                }
                else
                {
                    ConsiderClanJoin(clan, kingdom);
                }
            }
            else if (kingdom != null && clan.Kingdom.RulingClan != clan)
            {
                ConsiderDefection(clan, kingdom);
            }
        }

        private void ConsiderClanJoin(Clan clan, Kingdom kingdom)
        {
            if (Campaign.Current.Models.DiplomacyModel.GetScoreOfClanToJoinKingdom(clan, kingdom) > 0f)
            {
                ChangeKingdomAction.ApplyByJoinToKingdom(clan, kingdom);
                Console.WriteLine("[barter] " + clan.Name + " joins " + kingdom.Name);
            }
        }

        private void ConsiderClanJoinAsMercenary(Clan clan, Kingdom kingdom)
        {
            if (Campaign.Current.Models.DiplomacyModel.GetScoreOfClanToJoinKingdom(clan, kingdom) > 0f)
            {
                ChangeKingdomAction.ApplyByJoinFactionAsMercenary(clan, kingdom);
                Console.WriteLine("[barter] " + clan.Name + " serves " + kingdom.Name + " as mercenaries");
            }
        }

        // The clan leaves its kingdom and joins the other when it scores the other higher.
        private void ConsiderDefection(Clan clan1, Kingdom kingdom)
        {
            DiplomacyModel model = Campaign.Current.Models.DiplomacyModel;
            if (model.GetScoreOfClanToJoinKingdom(clan1, kingdom) > model.GetScoreOfClanToJoinKingdom(clan1, clan1.Kingdom))
            {
                new LeaveKingdomAsClanBarterable(clan1.Leader, null).Apply();
                ChangeKingdomAction.ApplyByJoinToKingdomByDefection(clan1, kingdom);
                Console.WriteLine("[barter] " + clan1.Name + " defects to " + kingdom.Name);
            }
        }

        private void ConsiderPeace(Clan clan1, Clan clan2)
        {
            Console.WriteLine("[barter] peace between " + clan1.Name + " and " + clan2.Name + " considered");
        }
    }
}
