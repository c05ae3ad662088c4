/*
 * Rewards the player once their own clan holds both King's Landing and the Red Keep, and no
 * claimant vote over either one is still open. ConditionsMet checks these gates in order.
 * StartEvent opens the popup and plays music. Pressing Done builds a roster of reward items, shows
 * it on the receive-items inventory screen and marks the event complete.
 */
using Helpers;
using ROT.Misc;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using psai.net;

namespace ROT.Events
{
    internal class KingsLandingEvent : EventBase
    {
        public KingsLandingEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Title = new TextObject("{=ROTkuFgsFRE}The Iron Throne is Yours").ToString();
            UpperText = new TextObject("{=ROTZVDFcxua}Whether by brute force, politics or just treachery, you are now the lord of King's Landing.").ToString();
            LowerText = new TextObject("{=ROTMbmAljNf}You've been bestowed the power to send any lord to the Wall, Kingsguard are now at your beck and call and the armor of one of history's great Targaryen heroes is yours for the taking.").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;

            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            BackgroundImage = "event-bg";
            HeaderImage = "kingslanding";
        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
            {
                return false;
            }

            // Kingdom is the current owner clan's kingdom and may be null. A clan with no kingdom
            // skips both decision checks and goes straight to the ownership tests.
            Kingdom kingdom = ROTSettlements.KingsLanding.OwnerClan.Kingdom;
            // A pending claimant or preliminary claimant decision means the fief's final holder is
            // not settled yet, so the event waits until the vote resolves.
            if (kingdom != null &&
                kingdom.UnresolvedDecisions.Any(x => x is SettlementClaimantDecision decision && decision.Settlement == ROTSettlements.KingsLanding ||
                x is SettlementClaimantPreliminaryDecision claimant && claimant.Settlement == ROTSettlements.KingsLanding)
                )
            {
                return false;
            }

            // The Red Keep goes through the same vote check, because both settlements must be
            // settled.
            if (kingdom != null &&
                kingdom.UnresolvedDecisions.Any(x => x is SettlementClaimantDecision decision && decision.Settlement == ROTSettlements.RedKeep ||
                x is SettlementClaimantPreliminaryDecision claimant && claimant.Settlement == ROTSettlements.RedKeep)
                )
            {
                return false;
            }

            // Both settlements must belong to the player clan itself. A vassal or ally holding
            // either one blocks the event.
            if (ROTSettlements.KingsLanding.OwnerClan != Clan.PlayerClan)
            {
                return false;
            }
            if (ROTSettlements.RedKeep.OwnerClan != Clan.PlayerClan)
            {
                return false;
            }

            return true;
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();

            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(427);
        }

        public override void DailyTickEvent()
        {
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        public override void HandleDoneButton()
        {
            // Each ID below adds one item to a fresh roster.
            ItemRoster itemRoster = new ItemRoster();
            List<string> rewards = new List<string>
            {
                "rhaegar_pauldrons",
                "rhaegar_helmet",
                "rhaegar_boots",
                "rhaegar_gauntlets",
                "rhaegar_plate",
                "baratheon_hammer",
                "baratheon_crown"
            };

            foreach (string objectId in rewards)
            {
                ItemObject itemRef = MBObjectManager.Instance.GetObject<ItemObject>(objectId);
                // An ID with no registered item is skipped, so the reward just shrinks instead of
                // failing.
                if(itemRef != null)
                {
                    itemRoster.AddToCounts(itemRef, 1);
                }
            }

            InventoryManager.OpenScreenAsReceiveItems(itemRoster, new TextObject("{=!}King's Landing Armory"), null);

            // The event completes right after the screen opens, without waiting for the player to
            // take anything.
            CompleteEvent();
        }
    }
}
