/*
 * Registers event types with the save system so that event objects and lists of EventBase can be
 * written to and read back from saves. The base id given to the constructor and the number given
 * to each class together identify each type in saved data. Each number here must stay unique and
 * stay tied to the same class, or existing saves would load into the wrong type.
 */
using System.Collections.Generic;
using ROT.Events;
using TaleWorlds.SaveSystem;

namespace ROT.CampaignBehaviors {
    public class ROTEventBehaviorTypeDefiner : SaveableTypeDefiner {
        public ROTEventBehaviorTypeDefiner() : base(102244217) { }

        protected override void DefineContainerDefinitions() {
            // Lets a List<EventBase> be saved as a container; its elements can be any of the event
            // classes registered below.
            ConstructContainerDefinition(typeof(List<EventBase>));
        }

        protected override void DefineClassTypes() {
            AddClassDefinition(typeof(EventBase), 1);
            AddClassDefinition(typeof(NedEvent), 2);
            AddClassDefinition(typeof(RenlyDeathEvent), 3);
            AddClassDefinition(typeof(StannisDeathEvent), 4);
            AddClassDefinition(typeof(BlackwaterEvent), 5);
            AddClassDefinition(typeof(RedWeddingEvent), 6);
            AddClassDefinition(typeof(RooseDeathEvent), 7);
            AddClassDefinition(typeof(JoffreyEvent), 8);
            AddClassDefinition(typeof(EastwatchEvent), 9);
            AddClassDefinition(typeof(DanyInvasionEvent), 10);
            // The quest class nested in RedWeddingEvent is saved as its own type, so it gets its
            // own number.
            AddClassDefinition(typeof(RedWeddingEvent.RedWeddingQuest), 11);
            AddClassDefinition(typeof(AegonInvasionEvent), 12);
            AddClassDefinition(typeof(RickardKarstarkExecutionEvent), 13);
            AddClassDefinition(typeof(RiverlandsDeclareWarEvent), 14);
            AddClassDefinition(typeof(JeorMutinyEvent), 15);
            AddClassDefinition(typeof(NightKingDeathEvent), 16);
            AddClassDefinition(typeof(FistEvent), 17);
            AddClassDefinition(typeof(KingsLandingEvent), 18);
            AddClassDefinition(typeof(BlackwaterSiegeEvent), 19);
            AddClassDefinition(typeof(BlackwaterSiegeNotificationEvent), 20);
            AddClassDefinition(typeof(WallSiegeNotificationEvent), 21);
            AddClassDefinition(typeof(WallSiegeEvent), 22);
            AddClassDefinition(typeof(WallEvent), 23);
            AddClassDefinition(typeof(BastardsSiegeNotificationEvent), 24);
            AddClassDefinition(typeof(BastardsSiegeEvent), 25);
           AddClassDefinition(typeof(BastardsEvent), 26);
            AddClassDefinition(typeof(RamsayEvent), 27);
            AddClassDefinition(typeof(JonEvent), 28);
        }
    }
}
