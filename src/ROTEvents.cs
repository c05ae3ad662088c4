using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace ROT
{
    /// <summary>
    /// Story events raised by the event popups and behaviours and listened to by the storyline
    /// wars. The events are static, so Clear gives each new campaign fresh ones; it is called
    /// when the campaign's ROTStorylineWars is created, before any behaviour subscribes.
    /// </summary>
    public static class ROTEvents
    {
        public static MbEvent NedDeathEvent { get; private set; } = new MbEvent();
        public static MbEvent RenlyDeathEvent { get; private set; } = new MbEvent();
        public static MbEvent DaenerysInvasionEvent { get; private set; } = new MbEvent();
        public static MbEvent AegonInvasionEvent { get; private set; } = new MbEvent();

        /// <summary>
        /// The argument tells whether Robb Stark survived the wedding.
        /// </summary>
        public static MbEvent<bool> RedWeddingEvent { get; private set; } = new MbEvent<bool>();
        public static MbEvent<ItemObject> StealDaenerysDragonEvent { get; private set; } = new MbEvent<ItemObject>();

        internal static void Clear()
        {
            NedDeathEvent = new MbEvent();
            RenlyDeathEvent = new MbEvent();
            DaenerysInvasionEvent = new MbEvent();
            AegonInvasionEvent = new MbEvent();
            RedWeddingEvent = new MbEvent<bool>();
            StealDaenerysDragonEvent = new MbEvent<ItemObject>();
        }

        public static void OnNedDeath() => NedDeathEvent.Invoke();

        public static void OnRenlysDeath() => RenlyDeathEvent.Invoke();

        public static void OnDaenerysInvasion() => DaenerysInvasionEvent.Invoke();

        public static void OnAegonInvasion() => AegonInvasionEvent.Invoke();

        public static void OnTheRedWedding(bool robbAlive) => RedWeddingEvent.Invoke(robbAlive);

        public static void OnStealDaenerysDragon(ItemObject dragon) => StealDaenerysDragonEvent.Invoke(dragon);
    }
}
