/*
 * Holds one scripted war between two factions, and Enforced decides whether that war applies right
 * now. The war can be bounded by a start day and an end day counted from the campaign start. It
 * can also be switched off, or held back until Trigger marks it as triggered. Every field is a
 * SaveableProperty, so the state is kept in save files.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.SaveSystem;

namespace ROT.CampaignBehaviors
{
    public class ROTStorylineWar
    {
        /// <summary>
        /// The numbers identify each property in save data; keep them unique and unchanged so
        /// existing saves still load.
        /// </summary>
        [SaveableProperty(0)]
        public IFaction Faction1 { get; private set; }
        [SaveableProperty(1)]
        public IFaction Faction2 { get; private set; }
        [SaveableProperty(2)]
        public int StartDay { get; set; }
        [SaveableProperty(3)]
        public int EndDay { get; set; }
        [SaveableProperty(4)]
        public bool IsEnabled { get; set; }
        [SaveableProperty(5)]
        public bool HasTrigger { get; private set; }
        [SaveableProperty(6)]
        public bool IsTriggered { get; private set; }

        [SaveableProperty(7)]
        public TextObject FlavorText { get; set; }
        [SaveableProperty(8)]
        public TextObject HintText { get; set; }

        [SaveableProperty(9)]
        public WarID Id { get; private set; }

        [SaveableProperty(10)]
        public bool IsCustom { get; private set; }

        /// <summary>
        /// The defaults give an always-active war with no day window, no trigger and no id. A day
        /// value of 0 means no limit.
        /// </summary>
        public ROTStorylineWar
        (
            IFaction f1,
            IFaction f2,
            int startDay = 0,
            int endDay = 0,
            bool isEnabled = true,
            bool hasTrigger = false,
            bool isTriggered = false,
            TextObject flavorText = null,
            TextObject hintText = null,
            WarID id = WarID.NONE,
            bool isCustom = false
        )
        {
            Faction1 = f1;
            Faction2 = f2;

            StartDay = startDay;
            EndDay = endDay;

            IsEnabled = isEnabled;

            HasTrigger = hasTrigger;
            IsTriggered = isTriggered;

            FlavorText = flavorText;
            HintText = hintText;

            Id = id;

            IsCustom = isCustom;
        }

        /// <summary>
        /// Sets the flag either way, so a war can be untriggered again.
        /// </summary>
        public void Trigger(bool triggered) => IsTriggered = triggered;

        /// <summary>
        /// Checks the start day, end day, enabled flag, trigger and elimination in that order, and
        /// the first failure returns false. Only the day and trigger checks fill disabledReason. A
        /// disabled war or an eliminated faction leaves it empty.
        /// </summary>
        public bool Enforced(out string disabledReason)
        {
            disabledReason = string.Empty;

            // Example: StartDay 30 and 12 days elapsed gives false with the start-day reason.
            if (StartDay > 0 && Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow < StartDay)
            {
                disabledReason = new TextObject("{=ROTkldweurW}Start day not yet reached.").ToString();
                return false;
            }

            // The end day is exclusive. With EndDay 90, the war stops applying once 90 days have
            // elapsed.
            if (EndDay > 0 && Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow >= EndDay)
            {
                disabledReason = new TextObject("{=ROTRtWZyj0A}War's end day has passed.").ToString();
                return false;
            }

            if (!IsEnabled)
            {
                return false;
            }

            if (HasTrigger && !IsTriggered)
            {
                // Uses FlavorText as the reason when it is set, and otherwise a generic text about
                // story events.
                disabledReason = (FlavorText ?? new TextObject("{=ROT8rCBduc4}Triggered by story events.")).ToString();
                return false;
            }

            // Either side being eliminated ends the war for good, whatever the other settings are.
            if (Faction1.IsEliminated || Faction2.IsEliminated)
            {
                return false;
            }

            return true;
        }
    }
}
