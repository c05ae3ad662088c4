/*
 * Scripts a one-time plot in which the player has fourteen days to prevent Robb Stark's murder at
 * The Twins. Once the campaign is 220 days old and the key lords and holdings still line up,
 * StartEvent shows a warning popup and starts a RedWeddingQuest with a matching 14-day deadline.
 * After fourteen days, DailyTickEvent either carries out the massacre through the quest's
 * ExecuteRobb or cancels a quest that is still running, and then completes the event. If the quest
 * succeeds, the player is rewarded instead, and Bolton and Frey move to the Westerlands.
 */
using HarmonyLib;
using psai.net;
using ROT.CampaignBehaviors;
using ROT.Misc;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.SaveSystem;

namespace ROT.Events;
internal class RedWeddingEvent : EventBase
{
    public RedWeddingEvent()
    {
        Initialize();
    }
    public override void Initialize()
    {
        Title = new TextObject("{=ROTtVlfw5co}A Joyous Occasion").ToString();
        UpperText = new TextObject("{=ROTGV2SK7sm}You hear a passing merchant shout 'Clear the road! Coming through! We have precious cargo in route for The Twins. Haven't you heard? Riverlords' houses unite and I heard the Young Wolf himself will be attending. So out my way, we only have a fortnight.'").ToString();
        LowerText = new TextObject("{=ROTK3QBlC0i}When you hear the news, hairs stand up on the back of your neck. You know something is awry. What could you possibly do anyway. If only you cut the head off the right snake and thwart the plan. Or are you just delusional for thinking all this?").ToString();
        CancelButtonEnabled = false;
        DoneButtonEnabled = true;
        CancelButtonText = "";
        DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
        BackgroundImage = "event-bg";
        HeaderImage = "traveling_merchant";
    }
    public override bool ConditionsMet()
    {
        // The event can fire only once, because CompleteEvent increments TotalEvents.
        if (this.TotalEvents > 0)
        {
            return false;
        }
        // Example: on campaign day 219 this returns false; from day 220 on, the outcome depends on
        // MainCheck.
        if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(220f))
        {
            return false;
        }
        if (MainCheck())
        {
            return true;
        }
        else
        {
            // If the setup has already broken, the event retires itself for good. Any quest is
            // cancelled, TotalEvents is bumped so this method keeps returning false, and
            // OnTheRedWedding is raised with true.
            this.Quest?.CompleteQuestWithCancel(new TextObject("{=ROTGjtcV1zX}Due to unforseen events, the Red Wedding never happened!"));
            this.TotalEvents++;
            ROTEvents.OnTheRedWedding(true);
            return false;
        }
    }
    private bool MainCheck()
    {
        // The plot needs Roose Bolton, Walder Frey and Robb Stark all alive and not white walkers,
        // The Twins still owned by the Frey clan, and the North not eliminated.
        return Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RooseBolton) 
            && Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.WalderFrey) 
            && ROTSettlements.TheTwins.OwnerClan == ROTClans.Frey 
            && Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RobbStark) 
            && !ROTKingdoms.IsEliminated(ROTKingdoms.TheNorth);
    }
    public override void StartEvent()
    {
        base.StartEvent();
        this.OpenPopup();
        // The quest's own 14-day deadline matches the wait in DailyTickEvent, so both run out
        // together.
        Quest = new RedWeddingQuest();
        Quest.StartQuest();
        PsaiCore.Instance.StopMusic(true);
        PsaiCore.Instance.PlaySegment(422);
    }
    public override void DailyTickEvent()
    {
        // Until fourteen days have passed since StartEvent, the daily tick does nothing.
        if (EventStartTime.ElapsedDaysUntilNow < 14f)
        {
            return;
        }
        // The massacre happens only if the setup still holds and the quest either hasn't been
        // finalized or ended by timeout. If the quest finished any other way, for example with
        // success, this branch is skipped.
        if (MainCheck() && (!Quest.IsFinalized || ((RedWeddingQuest)Quest).IsTimedOut))
        {
			Title = new TextObject("{=redwedding1}The Red Wedding").ToString();
			UpperText = new TextObject("{=redwedding2}A messenger approaches your party, his face pale and voice trembling. 'My lord, I bear despicable tidings,' he stammers. 'Robb Stark, the King in the North, has been murdered. The Freys and Boltons conspired with the backing of Tywin, and murdered him in cold blood, as a welcomed guest. Instantly, the North and Riverlands are meer shadows of what they were, and the Westerlands are stronger than ever.'").ToString();
			LowerText = new TextObject("{=redwedding3}Do you aid what's left of the North to avenge this treachery? Do you stand with House Tully at Riverrun and fight off enemies from all angles? Do you just be opportunistic and capitalize from the chaos any way you can? What will you choose?").ToString();
			HeaderImage = "robb_stark";
            ((RedWeddingQuest)Quest).ExecuteRobb();
			OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(423);
        } 
        else if (Quest.IsOngoing)
        {
            // Here the setup no longer holds, or the quest is finalized without a timeout. A quest
            // that is still ongoing is cancelled with the same message used in ConditionsMet.
            this.Quest?.CompleteQuestWithCancel(new TextObject("{=ROTGjtcV1zX}Due to unforseen events, the Red Wedding never happened!"));
        }
		// This is reached on every tick after day fourteen, whichever branch ran, so the event
		// always ends here.
		CompleteEvent();
	}
    public override bool ConditionsHold()
    {
        return true;
    }
    public override void CompleteEvent()
    {
        base.CompleteEvent();
        // Listeners get a single flag telling whether Robb Stark survived.
        ROTEvents.RedWeddingEvent.Invoke(Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RobbStark));
    }
    public class RedWeddingQuest : QuestBase
    {
        internal static bool TriggerPhaseTwo;
        [SaveableProperty(101)]
        internal bool IsTimedOut { get; private set; }
        internal bool RooseCaptured = false;
        /// <summary>
        /// The quest has no giver, is due fourteen days from creation and offers a base reward of
        /// 0.
        /// </summary>
        public RedWeddingQuest() : base("rot_stop_the_red_wedding_quest", null, CampaignTime.DaysFromNow(14f), 0)
        {
        }
        public override bool IsSpecialQuest => true;
        public override bool IsRemainingTimeHidden => false;
        public override TextObject Title { get { return new TextObject("{=ROTuczBLT2R}Stop the Red Wedding"); } }

        protected override void OnStartQuest()
        {
            AddTrackedObject(ROTSettlements.TheTwins);
            AddLog(new TextObject("{=ROT6loNuIvW}You've heard news that Roose Bolton plans to murder Robb Stark at his uncle's wedding at The Twins. If you can reach him in time, maybe there's a chance you can foil the plot against Robb's life."));
        }

        protected override void OnCompleteWithSuccess()
        {
            base.OnCompleteWithSuccess();
            if (RooseCaptured) 
            {
                AddLog(new TextObject("{=ROT2ylD6sP0}You successfully prevented the Red Wedding! Robb Stark lives on as King in the North. In addition, Roose Bolton was taken prisoner!"));
            }
            else 
            {
                AddLog(new TextObject("{=ROTehGwSwJe}You successfully prevented the Red Wedding! Robb Stark lives on as King in the North."));
            }
            AddLog(new TextObject("{=ROTjVj8jexj}The Starks have sent you a reward of {GOLD_ICON}5000 for the safe return of their King."));
            // Capturing Roose adds a second 5000 gold from Robb Stark on top of the unconditional
            // 5000 below. For example, the player gets 10000 with the capture and 5000 without it.
            if (RooseCaptured)
            {
                AddLog(new TextObject("{=ROT40KEQaNi}The Starks have sent you a reward of {GOLD_ICON}5000 for capture of Roose Bolton!"));
                GiveGoldAction.ApplyBetweenCharacters(ROTLords.RobbStark, Hero.MainHero, 5000, false);
            }
            Clan.PlayerClan.AddRenown(25f);
            GiveGoldAction.ApplyBetweenCharacters(ROTLords.RobbStark, Hero.MainHero, 5000, false);
            ChangeRelationAction.ApplyPlayerRelation(ROTLords.RobbStark, 80, true, true);
            ChangeRelationAction.ApplyPlayerRelation(ROTLords.WalderFrey, -80, true, true);
            ChangeRelationAction.ApplyPlayerRelation(ROTLords.RooseBolton, -80, true, true);
            // Relation changes are applied in both directions between Robb and each plotter, each
            // by -80.
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RobbStark, ROTLords.RooseBolton, -80, false);
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RobbStark, ROTLords.WalderFrey, -80, false);
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RooseBolton, ROTLords.RobbStark, -80, false);
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.WalderFrey, ROTLords.RobbStark, -80, false);
            // A clanless player is offered vassalage to the North. The private _vassalOffers
            // dictionary is read by reflection so that no second offer is made when one from the
            // North already exists.
            if (Clan.PlayerClan.Kingdom == null)
            {
                VassalAndMercenaryOfferCampaignBehavior vassalAndMercenaryOfferCampaignBehavior = Campaign.Current.GetCampaignBehavior<VassalAndMercenaryOfferCampaignBehavior>();
                var vassalOffers = (Dictionary<Kingdom, CampaignTime>)AccessTools.Field(typeof(VassalAndMercenaryOfferCampaignBehavior), "_vassalOffers").GetValue(vassalAndMercenaryOfferCampaignBehavior);
                if (!vassalOffers.ContainsKey(ROTKingdoms.TheNorth))
                {
                    vassalAndMercenaryOfferCampaignBehavior?.CreateVassalOffer(ROTKingdoms.TheNorth);
                }
            }
            StopTheRedWedding();
        }

        private void StopTheRedWedding()
        {
            // Bolton and Frey switch to the Westerlands only if that kingdom still exists and each
            // clan is not eliminated.
            if (!ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands))
            {
                if (!ROTClans.IsEliminated(ROTClans.Bolton))
                {
                    ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Bolton, ROTKingdoms.Westerlands, true);
                }
                if (!ROTClans.IsEliminated(ROTClans.Frey))
                {
                    ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Frey, ROTKingdoms.Westerlands, true);
                }
            }
            if (RooseCaptured && Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RooseBolton))
            {
                // Ramsay Snow becomes Bolton leader before Roose is executed, so the new leader is
                // set explicitly before Roose dies. If Ramsay isn't available, Roose is executed
                // anyway.
                if (Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RamsaySnow))
                {
                    ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.Bolton, ROTLords.RamsaySnow);
                }
                KillCharacterAction.ApplyByExecution(ROTLords.RooseBolton, ROTLords.RobbStark, true, false);
            }
        }

        internal void ExecuteRobb()
        {
            // Winterfell and Moat Cailin go to Roose only while the Stark clan still owns them and
            // they are not under siege.
            if (ROTSettlements.Winterfell.OwnerClan == ROTClans.Stark && !ROTSettlements.Winterfell.IsUnderSiege)
            {
                ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.RooseBolton, ROTSettlements.Winterfell);
            }
            if (ROTSettlements.MoatCailin.OwnerClan == ROTClans.Stark && !ROTSettlements.MoatCailin.IsUnderSiege)
            {
                ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.RooseBolton, ROTSettlements.MoatCailin);
            }
            if (Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.SmalljonUmber)) 
            {
                // Smalljon takes over Umber first, then Greatjon is executed with Roose Bolton as
                // the killer.
                ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.Umber, ROTLords.SmalljonUmber);
            }
            KillCharacterAction.ApplyByExecution(ROTLords.GreatjonUmber, ROTLords.RooseBolton, true, false);
            // Bran is made Stark leader before Robb is murdered, so the clan has a chosen leader
            // when its current one dies.
            ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.Stark, ROTLords.BranStark);           
            KillCharacterAction.ApplyByMurder(ROTLords.RobbStark, ROTLords.RooseBolton);
            if (Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.CatelynStark)) 
            {
                KillCharacterAction.ApplyByMurder(ROTLords.CatelynStark, ROTLords.RooseBolton);
            }
            if (!ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands) && FactionManager.IsAtWarAgainstFaction(ROTKingdoms.TheNorth, ROTKingdoms.Westerlands)) 
            {
                // The North makes peace with the Westerlands when they are at war, which is a
                // prerequisite for nothing below but reflects the new balance.
                MakePeaceAction.Apply(ROTKingdoms.TheNorth, ROTKingdoms.Westerlands, 0);
            }
            // Riverrun goes to Brynden Tully only while the Tully clan still owns it, it is not
            // besieged and Brynden lives.
            if (ROTSettlements.Riverrun.OwnerClan == ROTClans.Tully && !ROTSettlements.Riverrun.IsUnderSiege && Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.BryndenTully))
            {
                ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.BryndenTully, ROTSettlements.Riverrun);
            }
            if (Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.BryndenTully) && ROTSettlements.Harroway.OwnerClan == ROTClans.TullyBlackfish && !ROTSettlements.Harroway.IsUnderSiege && Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.WalderFrey))
            {
                ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.WalderFrey, ROTSettlements.Harroway);
            }
            // Each listed northern clan still in the North defects to the Westerlands, but only
            // while the Westerlands exist. Clans already elsewhere stay put.
            var northClans = new Clan[] { ROTClans.Bolton, ROTClans.Dustin, ROTClans.Whitehill, ROTClans.Ryswell, ROTClans.Stout, ROTClans.Umber };
            foreach (var clan in northClans)
            {
                if (!ROTClans.IsEliminated(clan) && clan.Kingdom == ROTKingdoms.TheNorth && !ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands))
                {
                    ChangeKingdomAction.ApplyByJoinToKingdom(clan, ROTKingdoms.Westerlands, true);
                }
            }
            // Each listed Riverlands clan still in the Riverlands defects to the Westerlands under
            // the same rule.
            var riverlandsClans = new Clan[] { ROTClans.Frey, ROTClans.Mooton, ROTClans.Cox, ROTClans.Bracken };
            foreach (var clan in riverlandsClans)
            {
                if (!ROTClans.IsEliminated(clan) && clan.Kingdom == ROTKingdoms.Riverlands && !ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands))
                {
                    ChangeKingdomAction.ApplyByJoinToKingdom(clan, ROTKingdoms.Westerlands, true);
                }
            }
        }

        public override void OnFailed()
        {
            // A failed quest triggers the same massacre as the timed-out path in DailyTickEvent.
            ExecuteRobb();
        }

        protected override void HourlyTick()
        {
            // While the quest runs, Robb Stark is freed within an hour of any capture.
            if (ROTLords.RobbStark.IsPrisoner)
            {
                EndCaptivityAction.ApplyByEscape(ROTLords.RobbStark);
            }
        }

        protected override void InitializeQuestOnGameLoad()
        {

        }

        protected override void SetDialogs()
        {

        }

        protected override void OnTimedOut()
        {
            base.OnTimedOut();
            // This flag lets DailyTickEvent treat a timed-out quest as if it were unfinished and
            // run the massacre.
            this.IsTimedOut = true;
            AddLog(new TextObject("{=JTPmw3cb}You couldn't complete the quest in time."), false);
        }
    }
}
