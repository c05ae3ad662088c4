/*
 * Defines the shared state and lifecycle of a scripted campaign event. StartEvent stamps
 * EventStartTime and sets IsActive. CompleteEvent clears IsActive and increments TotalEvents,
 * which the derived events test to refuse a second run. Derived classes fill in the popup text and
 * images, and OpenPopup shows them. JoinReliefParties is a static helper that moves qualifying
 * lord parties of given clans into an ongoing battle.
 */
using System.Collections.Generic;
using System.Linq;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.SaveSystem;

namespace ROT.Events;

public abstract class EventBase
{
    /// <summary>
    /// These four properties carry save ids, so they survive a reload. The display strings below
    /// have none, so the derived constructors refill them by calling Initialize.
    /// </summary>
    [SaveableProperty(1)]
    public bool IsActive { get; protected set; }
	[SaveableProperty(2)]
    public int TotalEvents { get; set; }
    [SaveableProperty(3)]
    public CampaignTime EventStartTime { get; protected set; }
    [SaveableProperty(4)]
    public virtual QuestBase Quest { get; protected set; }

    public virtual string Title { get; protected set; }

    public virtual string UpperText { get; protected set; }

    public virtual string LowerText { get; protected set; }

    public virtual bool CancelButtonEnabled { get; protected set; }

    public virtual bool DoneButtonEnabled { get; protected set; }

    public virtual string CancelButtonText { get; protected set; }

    public virtual string DoneButtonText { get; protected set; }

    public virtual string BackgroundImage { get; protected set; }

    public virtual string HeaderImage { get; protected set; }


    protected void OpenPopup()
    {
        // The event instance is the only argument given to the new popup state, which is pushed on
        // top of the current game state.
        GameStateManager.Current.PushState(GameStateManager.Current.CreateState<EventPopupState>(new object[] { this }));
    }

    public virtual void HandleDoneButton() { }
    public virtual void HandleCancelButton() { }
    public abstract void Initialize();
    public abstract bool ConditionsMet();
    public abstract bool ConditionsHold();
    public virtual void CompleteEvent()
    {
        // This increment is what makes the TotalEvents > 0 guards in derived ConditionsMet
        // overrides reject the event from then on.
        this.TotalEvents++;
        this.IsActive = false;
    }

    public virtual void HourlyTickEvent() { }

    public virtual void TickEvent(float dt) { }

    public virtual void DailyTickEvent() { }
    public virtual void StartEvent() 
    {
        // Derived DailyTickEvent overrides count their waiting period from this timestamp.
        this.EventStartTime = CampaignTime.Now;
        this.IsActive = true;
    }

    /// <summary>
    /// A relief army arrives as a siege battle begins: the free lord parties of the clans that are
    /// at war with the enemy and not with the ally are brought to the settlement's gate and join
    /// the battle on the given side.
    /// </summary>
    protected static void JoinReliefParties(IEnumerable<Clan> clans, IFaction enemy, IFaction ally, Settlement settlement, MapEventSide side)
    {
        // ToList takes a snapshot of the clans and of each clan's war parties, so the actions
        // below, which disband armies and move parties, don't change the lists being looped over.
        foreach (Clan clan in clans.ToList())
        foreach (WarPartyComponent warPartyComponent in clan.WarPartyComponents.ToList())
        {
            MobileParty warParty = warPartyComponent.MobileParty;
            // Only active lord parties with a leader qualify, and never the player's own party or
            // one already in a battle or siege. The next check then keeps only parties whose
            // faction is at war with the enemy and at peace with the ally.
            if (warParty == null || warParty.IsMainParty || !warParty.IsActive || !warParty.IsLordParty)
                continue;
            if (warParty.LeaderHero == null || warParty.MapEvent != null || warParty.SiegeEvent != null)
                continue;
            if (!warParty.MapFaction.IsAtWarWith(enemy) || warParty.MapFaction.IsAtWarWith(ally))
                continue;

            // A party that leads an army disbands the whole army. A follower only detaches itself
            // and leaves the rest of the army intact.
            if (warParty.Army != null)
            {
                if (warParty.Army.LeaderParty == warParty)
                    DisbandArmyAction.ApplyByUnknownReason(warParty.Army);
                else
                    warParty.Army = null;
            }

            if (warParty.CurrentSettlement != null)
                LeaveSettlementAction.ApplyForParty(warParty);

            warParty.Position2D = settlement.GatePosition;
            // The enlisted player rides in with the lord.
            if (SubModule.EnlistmentBehavior.IsEnlisted && warParty == SubModule.EnlistmentBehavior.EnlistedParty)
            {
                if (MobileParty.MainParty.CurrentSettlement != null)
                    LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                MobileParty.MainParty.Position2D = settlement.GatePosition;
            }

            // Setting the side is what joins the lord's party to the battle. The player's party is
            // only moved to the gate and gets no side here.
            warParty.MapEventSide = side;
        }
    }
}
