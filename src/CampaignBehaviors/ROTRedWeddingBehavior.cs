/*
 * Adds a rescue path for the Red Wedding quest to the town menus of The Twins. A town option,
 * shown while a RedWeddingQuest is ongoing and ROTLords.RobbStark.NotDeadOrWhiteWalker() holds,
 * resets the wait counters and opens a wait menu. Each tick of that wait menu adds elapsed hours
 * toward a target computed on the first tick as the time until hour NightfallHour. On completion
 * the wait menu quick-saves once per save and switches to red_wedding_after_wait. From there,
 * Escape opens the prison break mission with ROTRedWeddingController in place of the stock
 * controller and returns to the town menu afterwards; Leave in either menu goes back to the
 * previous menu.
 */
using static ROT.Events.RedWeddingEvent;
using ROT.Misc;
using ROT.MissionBehaviors;
using SandBox.Missions.MissionLogics.Towns;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Overlay.GameOverlays;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Handles the Red Wedding event.
    /// </summary>
    internal class ROTRedWeddingBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Hour of the day (0 to 23) that the wait menu counts down to.
        /// </summary>
        private readonly int NightfallHour = 23;

        /// <summary>
        /// Hours accumulated during the current wait; zeroed each time the rescue option is chosen.
        /// </summary>
        private float _eventWaitProgressHours;
        /// <summary>
        /// Total hours for the current wait; 0 means not yet computed, which the tick handler uses
        /// as its cue to compute it.
        /// </summary>
        private float _eventWaitTargetHours;

        /// <summary>
        /// Persisted through SyncData and set before the save is made, so the quick save before the
        /// escape happens only once for a given save, including after reloading that quick save.
        /// </summary>
        private bool _autoSavedOnce = false;

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
        }

        /// <summary>
        /// Adds dialogue and game menu options for the Red Wedding rescue scenario.
        /// </summary>
        /// <param name="starter">The campaign game starter.</param>
        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            // Add a game menu option to rescue Robb Stark in the town of The Twins.
            starter.AddGameMenuOption(
                "town",
                "rescue_robb_stark",
                "{=ROTN3dWdXJC}Stop the Red Wedding",
                (menuCallbackArgs) =>
                {
                    menuCallbackArgs.optionLeaveType = GameMenuOption.LeaveType.StagePrisonBreak;
                    // A captive or inactive Robb Stark leaves the option visible but disabled,
                    // with a tooltip suggesting to wait; visibility itself comes from the return
                    // value below.
                    if (ROTLords.RobbStark.IsPrisoner || !ROTLords.RobbStark.IsActive)
                    {
                        menuCallbackArgs.IsEnabled = false;
                        menuCallbackArgs.Tooltip = new TextObject("{=ROT5ORfc8ay}You look everywhere but Lord Stark is nowhere to be found. Maybe you should wait around for a day or two to see if he shows up.");
                    }
                    return QuestIsActive() && Settlement.CurrentSettlement == ROTSettlements.TheTwins && ROTLords.RobbStark.NotDeadOrWhiteWalker();
                },
                (menuCallbackArgs) =>
                {
                    // If Robb Stark is a prisoner, he is released by escape before the wait
                    // starts.
                    if (ROTLords.RobbStark.IsPrisoner)
                    {
                        EndCaptivityAction.ApplyByEscape(ROTLords.RobbStark, null);
                    }
                    // Both counters are zeroed so the next wait recomputes its target from the
                    // current hour instead of reusing values from an earlier wait.
                    _eventWaitProgressHours = 0f;
                    _eventWaitTargetHours = 0f;
                    GameMenu.SwitchToMenu("red_wedding_wait");
                },
                false,
                0
            );

            // Adds the game menu for the rescue scenario.
            starter.AddGameMenu(
                "red_wedding_after_wait",                      // Menu ID.
                "{=!}{EVENT_TEXT}",                            // Text placeholder replaced dynamically.
                (menuCallbackArgs) =>                          // Sets the background mesh and the event text.
                {
                    menuCallbackArgs.MenuContext.SetBackgroundMeshName(ROTSettlements.TheTwins.Town.BackgroundMeshName);
                    TextObject eventText = new TextObject("{=ROTUPTHkEkA}After waiting for nightfall, you sneak into the keep and find Robb Stark. After explaining the plot against his life to him, he agrees to follow you out of the keep. Guards have been warned of an intruder in the castle and are on high alert.");
                    // Being wounded appends a note to the event text; the Escape option checks the
                    // same condition and is disabled, leaving only Leave.
                    if (Hero.MainHero.IsWounded)
                    {
                        TextObject woundedText = new TextObject("{=ROTqddjc6EA}{HIDEOUT_DESCRIPTION}." + Environment.NewLine + " You cannot help Robb escape because you are wounded yourself.");
                        woundedText.SetTextVariable("HIDEOUT_DESCRIPTION", eventText);
                        MBTextManager.SetTextVariable("EVENT_TEXT", woundedText);
                    }
                    else
                    {
                        MBTextManager.SetTextVariable("EVENT_TEXT", eventText);
                    }
                },
                GameOverlays.MenuOverlayType.None,                   // No overlay.
                GameMenu.MenuFlags.None                        // No menu flags.
            );

            // Option for escaping
            starter.AddGameMenuOption(
                "red_wedding_after_wait",
                "attack",
                "{=ROTegnJsl20}Escape!",
                (menuCallbackArgs) =>
                {
                    menuCallbackArgs.optionLeaveType = GameMenuOption.LeaveType.Continue;
                    if (Hero.MainHero.IsWounded) menuCallbackArgs.IsEnabled = false;
                    return true;
                },
                (menuCallbackArgs) =>
                {
                    ROTLords.RobbStark.IsKnownToPlayer = true;
                    ROTLords.CatelynStark.IsKnownToPlayer = true;

                    // Open the prison break mission
                    Location prisonLocation = LocationComplex.Current.GetLocationWithId("prison");
                    // Opens the prison mission at the current town's prison location; the cast to
                    // Mission gives access to its behaviors.
                    var mission = (Mission)CampaignMission.OpenPrisonBreakMission("ROT_red_wedding", prisonLocation, null, null);
                    // The stock prison break controller is removed and ROTRedWeddingController is
                    // added, so the mission runs that controller's logic instead.
                    mission.RemoveMissionBehavior(mission.GetMissionBehavior<PrisonBreakMissionController>());
                    mission.AddMissionBehavior(new ROTRedWeddingController(1));

                    // Queued so that when the mission ends, the player returns to the town menu
                    // rather than to this one.
                    Campaign.Current.GameMenuManager.SetNextMenu("town");
                },
                false,
                -1
            );


            starter.AddGameMenuOption(
                "red_wedding_after_wait",
                "leave",
                "{=3sRdGQou}Leave",
                (menuCallbackArgs) =>
                {
                    menuCallbackArgs.optionLeaveType = GameMenuOption.LeaveType.Leave;
                    return true;
                },
                (menuCallbackArgs) =>
                {
                    // Returns to whichever menu was open before this one.
                    GameMenu.ExitToLast();
                },
                true,
                -1
            );

            // The final argument is read once, when the menu is registered; the tick handler below
            // computes the real target and reports progress itself.
            starter.AddWaitGameMenu("red_wedding_wait",
            "{=VLLAOXve}Waiting until nightfall",
            args =>
            {
                args.MenuContext.SetBackgroundMeshName(ROTSettlements.TheTwins.Town
                    .BackgroundMeshName);
            },
            _ => true,
            args =>
            {
                // The flag is set before saving, so the quick save taken here already records it
                // and is not repeated.
                if (!_autoSavedOnce)
                {
                    _autoSavedOnce = true;
                    Campaign.Current.SaveHandler.QuickSaveCurrentGame();
                }
                GameMenu.SwitchToMenu("red_wedding_after_wait");
            },
            (args, campaignTime) =>
            {
                // Each tick adds the campaign time that has passed since the previous tick.
                _eventWaitProgressHours += (float)campaignTime.ToHours;

                // Calculate the total target time only once at the start
                if (MBMath.ApproximatelyEqualsTo(_eventWaitTargetHours, 0f, 1E-05f))
                {
                    // Example: at hour 20 the target is 23 - 20 = 3 hours; at hour 23 the first
                    // branch fails, giving 24 - 23 + 23 = 24 hours, a full day.
                    _eventWaitTargetHours = NightfallHour > CampaignTime.Now.CurrentHourInDay
                        ? NightfallHour - CampaignTime.Now.CurrentHourInDay // Time until NightfallHour on the same day
                        : 24 - CampaignTime.Now.CurrentHourInDay + NightfallHour; // Wrap around to next day
                }
                // Update the progress of waiting in the game menu
                args.MenuContext.GameMenu.SetProgressOfWaitingInMenu(_eventWaitProgressHours / _eventWaitTargetHours);
            },
            GameMenu.MenuAndOptionType.WaitMenuShowOnlyProgressOption,
            GameOverlays.MenuOverlayType.None,
            _eventWaitTargetHours);

            // Leaving during the wait exits to the previous menu; the progress fields are kept
            // until the rescue option resets them.
            starter.AddGameMenuOption("red_wedding_wait",
                "leave",
                "{=3sRdGQou}Leave",
                (args) =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Leave;
                    return true;
                },
                (args) =>
                {
                    GameMenu.ExitToLast();
                },
                true,
                -1);
        }

        /// <summary>
        /// Checks if the Red Wedding quest is currently active.
        /// </summary>
        /// <returns>True if the quest is active; otherwise, false.</returns>
        private bool QuestIsActive()
        {
            // True if any quest in the manager is a RedWeddingQuest whose IsOngoing is true; false
            // when there is none.
            return Campaign.Current.QuestManager.Quests.Any(q => q is RedWeddingQuest { IsOngoing: true });

        }

        public override void SyncData(IDataStore dataStore)
        {
            // Only the auto-save flag is stored; wait progress is transient and starts again from
            // the rescue option.
            dataStore.SyncData("_autoSavedOnce", ref _autoSavedOnce);
        }
    }
}
