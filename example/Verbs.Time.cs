/*
 * Turns wait and days into a count of hours and steps the campaign one hour at a time. Each hour
 * raises the time, fires the hourly tick, fires the daily ticks on a whole day, then runs the
 * event tick, the menu tick and one ApplicationTick frame. Run in Verbs.cs also calls
 * ApplicationTick with zero time after each verb.
 */
using System;
using System.Globalization;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ScreenSystem;

namespace Launcher
{
    // Time: the host's clock moves one hour at a time and fires the hourly, daily and tick events.
    public partial class Verbs
    {
        private void AddTimeVerbs()
        {
            // No argument means one hour. Text that int.Parse rejects throws FormatException, and
            // zero or a negative count runs no step and only prints the time.
            Add("wait", "wait <hours>: advances campaign time hour by hour (hourly, daily and tick events)", a => Advance(a.Length > 0 ? int.Parse(a[0]) : 1));
            // Days become hours before Advance: days 2 gives 48 hourly steps.
            Add("days", "days <n>: advances campaign time by n days", a => Advance(24 * (a.Length > 0 ? int.Parse(a[0]) : 1)));
            Add("time", "time: prints the campaign time", _ => Console.WriteLine(CampaignTime.Now));
        }

        private static void Advance(int hours)
        {
            Campaign campaign = RequireCampaign();
            for (int i = 0; i < hours; i++)
            {
                campaign.CurrentTime += 1.0;
                CampaignEventDispatcher.Instance.HourlyTick();
                // The loop treats CurrentTime as hours. The daily ticks fire only when it lands on
                // a multiple of 24: 23 + 1 = 24 leaves remainder 0, but a start at 10.5 never
                // lands on one.
                if (Math.Abs(campaign.CurrentTime % 24.0) < 1e-6)
                {
                    CampaignEventDispatcher.Instance.DailyTick();
                    // Each loop walks a copy, so a handler that adds or removes clans, parties or
                    // settlements does not break the enumeration.
                    foreach (Clan clan in Clan.All.ToList())
                    {
                        CampaignEventDispatcher.Instance.DailyTickClan(clan);
                    }

                    foreach (MobileParty party in MobileParty.All.ToList())
                    {
                        CampaignEventDispatcher.Instance.DailyTickParty(party);
                    }

                    foreach (Settlement settlement in Settlement.All.ToList())
                    {
                        CampaignEventDispatcher.Instance.DailyTickSettlement(settlement);
                    }
                }

                CampaignEventDispatcher.Instance.Tick(1f);
                campaign.GameMenuManager.Tick(CampaignTime.Hours(1f));
                ApplicationTick(1f);
            }

            Console.WriteLine("[time] " + CampaignTime.Now);
        }

        // One application frame: the mission (if any), the screens, the modules' application tick.
        private static void ApplicationTick(float dt)
        {
            Mission.Current?.Tick(dt);
            // A mission that has reached Over has its state popped, so the next frame runs the
            // state below it.
            if (GameStateManager.Current?.ActiveState is MissionState missionState && missionState.CurrentMission?.CurrentState == Mission.State.Over)
            {
                GameStateManager.Current.PopState();
            }

            ScreenManager.Tick(dt);
            Module.CurrentModule.OnApplicationTick(dt);
            Input.EndFrame();
        }

        private static float ParseFloat(string text)
        {
            // Invariant culture makes 1.5 parse the same on every machine locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
