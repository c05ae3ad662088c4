/*
 * A console front end built on one table that maps a verb name to its help text and action, filled
 * by the constructor. Run splits a line on spaces and runs a known verb. Otherwise it sends a
 * dotted first word to the module's console commands through RunCommand, or reports the verb
 * unknown. While a campaign exists, it then runs one zero-time frame. Each Find helper requires a
 * running campaign and throws ArgumentException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.MountAndBlade;

namespace Launcher
{
    // The launcher's verbs: each calls the stand-in host or the module, and holds no rule of its own.
    public partial class Verbs
    {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so Wait is not wait.
        /// </summary>
        private readonly Dictionary<string, (string Help, Action<string[]> Run)> _verbs = new Dictionary<string, (string, Action<string[]>)>();

        public Verbs()
        {
            Add("help", "lists the verbs", _ => Help());
            Add("start", "start <option> [culture <culture id>] [race <n>]: starts a start-menu option, e.g. start Into the Realm; a new game's character creation takes the culture and the race (its place in the races it prints, from 0) chosen, e.g. start Into the Realm culture whitewalker race 2 (a wight)", a => Start(a.ToList()));
            AddTimeVerbs();
            AddMenuVerbs();
            AddBattleVerbs();
            AddMissionVerbs();
            AddShowVerbs();
            AddSaveVerbs();
            AddScreenVerbs();
            AddFlowVerbs();
        }

        private void Add(string name, string help, Action<string[]> run)
        {
            // Assigning through the indexer lets a later registration of the same name replace the
            // earlier one instead of throwing.
            _verbs[name] = (help, run);
        }

        public void Run(string line)
        {
            // A blank line leaves no words, so words[0] throws IndexOutOfRangeException.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (_verbs.TryGetValue(words[0], out var verb))
            {
                verb.Run(words.Skip(1).ToArray());
            }
            else if (words[0].Contains("."))
            {
                Console.WriteLine(RunCommand(words[0], words.Skip(1).ToList()));
            }
            else
            {
                Console.WriteLine("unknown verb " + words[0] + "; try help");
            }

            // The host's frame loop goes on between the player's actions: one frame with no time
            // passing (a mission just opened starts, the modules' application tick runs).
            if (Campaign.Current != null && words[0] != "help")
            {
                // Skipped when the verb throws, since the exception leaves Run first.
                ApplicationTick(0f);
            }
        }

        // The start-menu option, with the player's picks at character creation (none: the world's).
        private static void Start(List<string> words)
        {
            // Both are -1 when absent. The option name is the words before the first keyword
            // present. For Into the Realm culture whitewalker race 2, culture is 3 and race is 5,
            // so the minimum of 3, 5 and the count 7 takes Into the Realm. With neither keyword,
            // all words are taken.
            int culture = words.IndexOf("culture"), race = words.IndexOf("race");
            // The word after each keyword is the pick. A keyword as the last word throws
            // ArgumentOutOfRangeException, and a race that is not a number fails int.Parse.
            SandBoxGameManager.CultureChoice = culture >= 0 ? words[culture + 1] : null;
            SandBoxGameManager.RaceChoice = race >= 0 ? int.Parse(words[race + 1]) : (int?)null;
            try
            {
                Host.StartOption(string.Join(" ", words.Take(new[] { culture, race, words.Count }.Where(i => i >= 0).Min())));
            }
            finally
            {
                // Cleared even when StartOption throws, so the picks apply to this one start only.
                SandBoxGameManager.CultureChoice = null;
                SandBoxGameManager.RaceChoice = null;
            }
        }

        private void Help()
        {
            foreach (var verb in _verbs.OrderBy(v => v.Key))
            {
                Console.WriteLine("  " + verb.Key + " - " + verb.Value.Help);
            }

            Console.WriteLine("  group.name args - a console command, e.g. rot.trigger_event NedEvent");
        }

        // Finds the console command by its group and name, as the host's console does.
        public static string RunCommand(string command, List<string> args)
        {
            // Only the first two dotted parts are used. Every static method of the module's
            // assembly is scanned, and the first whose attribute has that group and name is
            // invoked with the argument list as its single parameter; its result is cast to
            // string.
            string[] parts = command.Split('.');
            foreach (Type type in typeof(ROT.SubModule).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attribute = method.GetCustomAttribute<CommandLineArgumentFunctionAttribute>();
                    if (attribute != null && attribute.ParentName == parts[0] && attribute.Name == parts[1])
                    {
                        return (string)method.Invoke(null, new object[] { args });
                    }
                }
            }

            return "no command " + command;
        }

        private static Campaign RequireCampaign()
        {
            return Campaign.Current ?? throw new InvalidOperationException("no campaign; start Into the Realm first");
        }

        // Looks up a hero by id (or by name), as the encyclopedia would.
        private static Hero FindHero(string id)
        {
            RequireCampaign();
            // The id is tried first, then a case-insensitive match on the displayed name, where
            // the first hero in AllHeroes order wins.
            return Hero.Find(id)
                ?? CampaignObjectManager.Current.AllHeroes.FirstOrDefault(h => string.Equals(h.Name.ToString(), id, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no hero " + id);
        }

        private static Settlement FindSettlement(string id)
        {
            RequireCampaign();
            return Settlement.Find(id)
                ?? Settlement.All.FirstOrDefault(s => string.Equals(s.Name.ToString(), id, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no settlement " + id);
        }

        private static MobileParty FindParty(string id)
        {
            RequireCampaign();
            if (id == "main" || id == "player")
            {
                return MobileParty.MainParty;
            }

            // main and player mean the player's party. Otherwise an exact party id is tried, then
            // the party of the hero with that id; a hero in no party falls through to the
            // exception.
            return MobileParty.All.FirstOrDefault(p => p.StringId == id)
                ?? Hero.Find(id)?.PartyBelongedTo
                ?? throw new ArgumentException("no party " + id + " (a party id, or a hero id whose hero leads a party)");
        }

        private static IFaction FindFaction(string id)
        {
            RequireCampaign();
            // The conditional operator binds more loosely than ??, so main or player gives the
            // player's clan. Any other id tries kingdoms before clans and throws when neither has
            // it.
            return id == "main" || id == "player" ? Clan.PlayerClan : (IFaction)Kingdom.Find(id) ?? Clan.Find(id) ?? throw new ArgumentException("no kingdom or clan " + id);
        }
    }
}
