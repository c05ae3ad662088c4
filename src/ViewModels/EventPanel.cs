/*
 * Serves as the view model for the event popup. Every displayed value is read directly from the
 * Event held by the EventPopupState. Each button pops the state and then calls the event's
 * matching handler.
 */
using ROT.CampaignBehaviors;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace ROT.ViewModels
{
    public class EventPanel : ViewModel
    {
        private readonly EventPopupState _eventPopupState;

        public EventPanel(EventPopupState eventPopupState)
        {
            _eventPopupState = eventPopupState;
        }

        /// <summary>
        /// The state is popped before the event's handler runs, so the handler executes after the
        /// popup state has left the state stack.
        /// </summary>
        public void ExecuteCancel()
        {
            GameStateManager.Current.PopState(0);
            _eventPopupState.Event.HandleCancelButton();
        }

        public void ExecuteDone()
        {
            GameStateManager.Current.PopState(0);
            _eventPopupState.Event.HandleDoneButton();
        }

        /// <summary>
        /// These getters have no backing field or change notification, so each read returns the
        /// event's values as they are at that moment.
        /// </summary>
        [DataSourceProperty]
        public string EventTitle
        {
            get => _eventPopupState.Event.Title;
        }

        [DataSourceProperty]
        public string EventUpperText
        {
            get => _eventPopupState.Event.UpperText;
        }

        [DataSourceProperty]
        public string EventLowerText
        {
            get => _eventPopupState.Event.LowerText;
        }

        [DataSourceProperty]
        public bool IsDoneEnabled
        {
            get => _eventPopupState.Event.DoneButtonEnabled;
        }

        [DataSourceProperty]
        public bool IsCancelEnabled
        {
            get => _eventPopupState.Event.CancelButtonEnabled;
        }

        [DataSourceProperty]
        public string CancelButtonText
        {
            get => _eventPopupState.Event.CancelButtonText;
        }

        [DataSourceProperty]
        public string DoneButtonText
        {
            get => _eventPopupState.Event.DoneButtonText;
        }

        [DataSourceProperty]
        public string BackgroundImage
        {
            get => _eventPopupState.Event.BackgroundImage;
        }

        [DataSourceProperty]
        public string HeaderImage
        {
            get => _eventPopupState.Event.HeaderImage;
        }
    }
}
