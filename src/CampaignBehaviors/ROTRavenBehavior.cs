/*
 * Owns one RavenManager and drives it from the campaign clock: hourly ticks update raven
 * positions, daily ticks check for accidents, and after session launch the manager is also hooked
 * to the per-frame tick. The manager is saved and loaded with the campaign, and the public methods
 * pass raven sending and raven queries on to it.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using ROT.Ravens;

namespace ROT.CampaignBehaviors
{
    internal sealed class ROTRavenBehavior : CampaignBehaviorBase
    {
        internal RavenManager _ravenManager;

        public ROTRavenBehavior() => this._ravenManager = new RavenManager();

        public override void RegisterEvents()
        {
            CampaignEvents.OnAfterSessionLaunchedEvent.AddNonSerializedListener(this, OnAfterSessionLaunched);
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, OnHourlyTick);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
        }

        private void OnDailyTick()
        {
           this._ravenManager.CheckForAccidents();
        }


        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_ravenManager", ref this._ravenManager);

            // On a new campaign or on load failure, _ravenManager might be null. We must ensure it is a valid instance.
            if (dataStore.IsLoading)
            {
                // A saved manager that is missing on load is replaced with a new one, so the tick
                // handlers and the forwarding methods do not meet a null manager.
                if (this._ravenManager == null)
                    this._ravenManager = new RavenManager();
            }
        }


        public void OnHourlyTick() => this._ravenManager.UpdateRavenPositions();

        public void OnAfterSessionLaunched(CampaignGameStarter game)
        {
            // The manager itself is registered as the listener owner here, not this behavior.
            CampaignEvents.TickEvent.AddNonSerializedListener(this._ravenManager, this._ravenManager.OnAfterSaveLoad);
        }

        public void SendRaven(Hero targetHero)
        {
            _ravenManager.SendRavenWithCost(targetHero);
        }

        public bool IsPlayerInRavenConversation()
        {
            return this._ravenManager.IsPlayerInRavenConversation();
        }

        public bool HasRavenBeenDispatched(Hero targetHero)
        {
            return _ravenManager.HasRavenBeenDispatched(targetHero);
        }
    }
}
