/*
 * A GameState that only carries an EventBase, set by the first constructor; the parameterless
 * constructor leaves Event null.
 */
using ROT.Events;
using TaleWorlds.Core;

namespace ROT.CampaignBehaviors
{
    public class EventPopupState : GameState
    {
        internal EventBase Event { get; private set; }

        public EventPopupState(EventBase eventBase)
        {
            this.Event = eventBase;
        }

        public EventPopupState()
        {
        }
    }
}
