/*
 * Tracks a per-kingdom enlistment goal as a quest with three kill counters: enemies, tier 6 troops
 * and lords. OnStartQuest creates the counters with their base targets. HourlyTick then keeps each
 * target in line with the ROTSettings.EnlistmentQuestRequirements multiplier, carrying progress
 * over. It also cancels the quest once the player clan belongs to any kingdom.
 */
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Localization;
using TaleWorlds.SaveSystem;

namespace ROT.CampaignBehaviors
{
    public class EnlistmentVassalageQuest : QuestBase
    {
        /// <summary>
        /// Unscaled targets; the live targets are these times the requirements multiplier,
        /// truncated to int.
        /// </summary>
        private const int _kills = 400;
        private const int _tier6 = 30;
        private const int _lords = 10;

        /// <summary>
        /// These IDs key each property in save data, so they must stay unique and unchanged for
        /// saves to reload.
        /// </summary>
        [SaveableProperty(101)]
        internal Kingdom? Kingdom { get; private set; }

        [SaveableProperty(102)]
        internal JournalLog? EnemyKills { get; set; }

        [SaveableProperty(103)]
        internal JournalLog? LordKills { get; set; }

        [SaveableProperty(104)]
        internal JournalLog? NemesisKills { get; set; }

        public override bool IsSpecialQuest => true;

        /// <summary>
        /// The quest ID embeds the kingdom's StringId. A duration of 999999 days keeps the quest
        /// effectively open-ended.
        /// </summary>
        internal EnlistmentVassalageQuest(Kingdom kingdom)
            : base($"rot_enlistment_vassalage_{kingdom.StringId}", null, CampaignTime.DaysFromNow(999999), 5000) => Kingdom = kingdom;

        public override TextObject Title => new TextObject("{=ROTtnfrgYBy}Join {KINGDOM}!").SetTextVariable("KINGDOM", Kingdom?.Name);
        /// <summary>
        /// Hides the near-endless deadline set in the constructor.
        /// </summary>
        public override bool IsRemainingTimeHidden => true;

        protected override void HourlyTick()
        {
            if (Clan.PlayerClan?.Kingdom is not null)
                CompleteQuestWithCancel(new TextObject("{=ROTfvDbuiRR}Now that you have joined {KINGDOM}, you can no longer complete this quest.").SetTextVariable("KINGDOM", Clan.PlayerClan.Kingdom.Name));
            
            // A log whose range differs from the scaled target is replaced by a new one with the
            // same progress, e.g. multiplier 0.5 gives 400 * 0.5 = 200 kills. The null-forgiving
            // operators assume OnStartQuest already created all three logs.
            if ((int)(_kills * ROTSettings.EnlistmentQuestRequirements) != EnemyKills!.Range)
            {
                var currentProgress = EnemyKills!.CurrentProgress;
                RemoveLog(EnemyKills);
                EnemyKills = AddDiscreteLog(new TextObject("{=ROT2oSaXwTK}Enemy Kills"), null, currentProgress, (int)(_kills * ROTSettings.EnlistmentQuestRequirements));
            }
            if ((int)(_tier6 * ROTSettings.EnlistmentQuestRequirements) != NemesisKills!.Range)
            {
                var currentProgress = NemesisKills!.CurrentProgress;
                RemoveLog(NemesisKills);
                NemesisKills = AddDiscreteLog(new TextObject("{=ROTh0jJvign}Tier 6 Kills"), null, currentProgress, (int)(_tier6 * ROTSettings.EnlistmentQuestRequirements));
            }
            if ((int)(_lords * ROTSettings.EnlistmentQuestRequirements) != LordKills!.Range)
            {
                var currentProgress = LordKills!.CurrentProgress;
                RemoveLog(LordKills);
                LordKills = AddDiscreteLog(new TextObject("{=ROTVy9PChcV}Lord Kills"), null, currentProgress, (int)(_lords * ROTSettings.EnlistmentQuestRequirements));
            }
        }

        protected override void InitializeQuestOnGameLoad() { }

        protected override void SetDialogs() { }

        protected override void OnStartQuest()
        {
            AddLog(new TextObject("{=ROT5yXg10C1}In order to cement your status as a legendary warrior of the realm, you must complete the following objectives while enlisted. Upon completion, you will have the option to become a vassal of {KINGDOM}, and will be provided with a full complement of troops as well as a castle to call your own.", null).SetTextVariable("KINGDOM", Kingdom!.Name));
            // Targets start unscaled; the first hourly tick rescales them if the multiplier is not
            // 1.
            EnemyKills = AddDiscreteLog(new TextObject("{=ROT2oSaXwTK}Enemy Kills"), null, 0, _kills);
            NemesisKills = AddDiscreteLog(new TextObject("{=ROTh0jJvign}Tier 6 Kills"), null, 0, _tier6);
            LordKills = AddDiscreteLog(new TextObject("{=ROTVy9PChcV}Lord Kills"), null, 0, _lords);
        }
    }
}
