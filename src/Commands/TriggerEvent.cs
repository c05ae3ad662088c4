/*
 * Console command that resolves an event class by name and asks the event behavior to start it
 * now. An unknown name is answered with the list of EventBase subclasses in the mod's assembly.
 */
using HarmonyLib;
using ROT.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;

namespace ROT.Commands;

class TriggerEvent
{
    [CommandLineArgumentFunction("trigger_event", "rot")]
    public static string Execute(List<string> strings)
    {
        string error = "";
        if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }
        if (Campaign.Current is null)
        {
            return "No campaign found, are you in the right game mode?";
        }

        // Lazy query: nothing is scanned unless the name check or the listing loop enumerates it.
        IEnumerable<Type> eventTypes = typeof(EventBase).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(EventBase)));

        if (!CampaignCheats.CheckParameters(strings, 1) || CampaignCheats.CheckHelp(strings))
        {
            return "Format is \"rot.trigger_event\" [event_name].";
        }

        // The type must also be one of the EventBase subclasses above, so the name of some other
        // loaded class still fails.
        Type eventType = AccessTools.TypeByName(strings[0]);

        if (eventType is null || !eventTypes.Contains(eventType))
        {
            string eventstring = "Event not found: " + strings[0] + Environment.NewLine
                + "Event list: " + Environment.NewLine;
            foreach (var e in eventTypes)
            {
                eventstring += e.Name + Environment.NewLine;
            }
            return eventstring;
        }

        // False from the behavior is shown as the event already running or done.
        if (!SubModule.EventBehavior.TriggerEvent(eventType))
        {
            return "Event is already in progress or completed";
        }
        return "Event triggered!";
    }
}
