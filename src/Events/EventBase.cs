using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.SaveSystem;

namespace ROT.Events;

/// <summary>
/// Base for saved story events. IsActive runs from StartEvent to CompleteEvent, and TotalEvents
/// counts completions.
/// </summary>
public abstract class EventBase
{
    /// <summary>
    /// The SaveableProperty ids must stay unique and unchanged, or existing saves will not load.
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
        // Pushes a popup state that is handed this event, which reads its texts and images.
        GameStateManager.Current.PushState(GameStateManager.Current.CreateState<EventPopupState>(new object[] { this }));
    }

    public virtual void HandleDoneButton() { }
    public virtual void HandleCancelButton() { }
    public abstract void Initialize();
    public abstract bool ConditionsMet();
    public abstract bool ConditionsHold();
    public virtual void CompleteEvent()
    {
        // CompleteEvent raises the count, which subclasses use to block a repeat, and clears
        // IsActive.
        this.TotalEvents++;
        this.IsActive = false;
    }

    public virtual void HourlyTickEvent() { }

    public virtual void TickEvent(float dt) { }

    public virtual void DailyTickEvent() { }
    public virtual void StartEvent() 
    {
        this.EventStartTime = CampaignTime.Now;
        this.IsActive = true;
    }
}
