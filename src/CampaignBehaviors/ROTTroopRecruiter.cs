using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Keeps recruitment true to each house and culture. A settlement's notables offer the troops
    /// of the settlement's culture, and a lord's party turns its recruits into the troops of the
    /// lord's house, keeping the mix of formations the house template has. The settings are
    /// cached per settlement and per lord, built on first use and never saved; the caches are
    /// cleared where a settlement's culture or a lord's house changes.
    /// </summary>
    internal class ROTTroopRecruiter : CampaignBehaviorBase
    {
        private static readonly FormationClass[] _mixedClasses =
            { FormationClass.Infantry, FormationClass.Ranged, FormationClass.Cavalry, FormationClass.HorseArcher };

        private readonly Dictionary<Settlement, PartySettings> _settlementCache = new();
        private readonly Dictionary<Hero, PartySettings> _lordCache = new();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickSettlementEvent.AddNonSerializedListener(this, OnDailyTickSettlement);
            CampaignEvents.OnTroopRecruitedEvent.AddNonSerializedListener(this, OnTroopRecruited);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        internal void ClearSettlementCache(Settlement settlement) => _settlementCache.Remove(settlement);

        internal void ClearLordCache(Hero hero) => _lordCache.Remove(hero);

        /// <summary>
        /// The troop followed by every troop it can be upgraded into, each once.
        /// </summary>
        internal static IEnumerable<CharacterObject> TraverseTree(CharacterObject troop)
        {
            var visited = new HashSet<CharacterObject>();
            var pending = new Queue<CharacterObject>();
            if (troop != null)
                pending.Enqueue(troop);

            while (pending.Count > 0)
            {
                CharacterObject current = pending.Dequeue();
                if (!visited.Add(current))
                    continue;

                yield return current;
                if (current.UpgradeTargets == null)
                    continue;
                foreach (CharacterObject target in current.UpgradeTargets)
                {
                    if (target != null)
                        pending.Enqueue(target);
                }
            }
        }

        private void OnDailyTickSettlement(Settlement settlement)
        {
            if (settlement.Culture == null || settlement.Notables == null)
                return;

            PartySettings settings = GetSettlementSettings(settlement);
            foreach (Hero notable in settlement.Notables)
            {
                if (notable.VolunteerTypes == null)
                    continue;
                for (int i = 0; i < notable.VolunteerTypes.Length; i++)
                {
                    CharacterObject volunteer = notable.VolunteerTypes[i];
                    if (volunteer != null)
                        notable.VolunteerTypes[i] = PickReplacement(settings, volunteer, RandomClass(settings.Composition));
                }
            }
        }

        private void OnTroopRecruited(Hero recruiterHero, Settlement recruitmentSettlement, Hero recruitmentSource, CharacterObject troop, int amount)
        {
            MobileParty party = recruiterHero?.PartyBelongedTo;
            if (troop == null || amount <= 0 || recruiterHero == Hero.MainHero || party == null || party.IsMainParty || party.LeaderHero != recruiterHero)
                return;

            PartySettings settings = GetLordSettings(recruiterHero);
            CharacterObject replacement = PickReplacement(settings, troop, MostNeededClass(settings.Composition, party.MemberRoster));
            if (replacement == troop)
                return;

            party.MemberRoster.AddToCounts(troop, -amount);
            party.MemberRoster.AddToCounts(replacement, amount);
        }

        /// <summary>
        /// Settlements of one culture share one template list.
        /// </summary>
        private PartySettings GetSettlementSettings(Settlement settlement)
        {
            if (_settlementCache.TryGetValue(settlement, out PartySettings settings))
                return settings;

            PartySettings sameCulture = _settlementCache.Values.FirstOrDefault(s => s.Settlement.Culture == settlement.Culture);
            if (sameCulture != null)
            {
                settings = sameCulture.Clone(null, settlement);
            }
            else
            {
                settings = new PartySettings(settlement);
                Fill(settings, new[] { (settlement.Culture.BasicTroop, 1f), (settlement.Culture.EliteBasicTroop, 1f) });
            }

            _settlementCache[settlement] = settings;
            return settings;
        }

        /// <summary>
        /// A lord raises the troops of his clan's party template. With My Little Warband's custom
        /// troops allowed, the lords of a kingdom the player rules raise the player's custom
        /// kingdom troops instead; the setting applies to lords cached after it changes.
        /// </summary>
        private PartySettings GetLordSettings(Hero lord)
        {
            if (_lordCache.TryGetValue(lord, out PartySettings settings))
                return settings;

            Clan templateClan = lord.Clan;
            if (ROTSettings.MyLittleWarbandAllowCustomKingdomPartyTroops && lord.Clan?.Kingdom != null &&
                lord.Clan.Kingdom.RulingClan == Clan.PlayerClan)
            {
                templateClan = Clan.PlayerClan;
            }

            // Lords of one clan share the clan's template list.
            PartySettings clanMate = templateClan == lord.Clan
                ? _lordCache.Values.FirstOrDefault(s => s.Hero.Clan == lord.Clan)
                : null;
            if (clanMate != null)
            {
                settings = clanMate.Clone(lord);
            }
            else
            {
                settings = new PartySettings(lord);
                PartyTemplateObject template = templateClan?.DefaultPartyTemplate ?? lord.Culture?.DefaultPartyTemplate;
                if (template != null)
                    Fill(settings, template.Stacks.Select(s => (s.Character, (s.MinValue + s.MaxValue) / 2f)));
            }

            _lordCache[lord] = settings;
            return settings;
        }

        /// <summary>
        /// Each stack adds its whole upgrade tree to the template, and its weight is shared among
        /// the formations of that tree; the composition is then scaled to sum to 1.
        /// </summary>
        private static void Fill(PartySettings settings, IEnumerable<(CharacterObject troop, float weight)> stacks)
        {
            foreach (var (troop, weight) in stacks)
            {
                List<CharacterObject> tree = TraverseTree(troop).ToList();
                foreach (CharacterObject character in tree)
                {
                    if (!settings.PartyTemplate.Contains(character))
                        settings.PartyTemplate.Add(character);
                    settings.Composition[character.DefaultFormationClass.FallbackClass()] += weight / tree.Count;
                }
            }

            float total = _mixedClasses.Sum(c => settings.Composition[c]);
            if (total > 0f)
                settings.Composition.Scale(1f / total);
        }

        /// <summary>
        /// A troop from outside the template becomes a template troop of the same tier (or the
        /// nearest tier), of the wanted formation when there is one, else of its own formation.
        /// </summary>
        private static CharacterObject PickReplacement(PartySettings settings, CharacterObject troop, FormationClass wanted)
        {
            if (settings.PartyTemplate.Count == 0 || settings.PartyTemplate.Contains(troop) || troop.IsHero)
                return troop;

            int nearest = settings.PartyTemplate.Min(c => Math.Abs(c.Tier - troop.Tier));
            List<CharacterObject> candidates = settings.PartyTemplate.Where(c => Math.Abs(c.Tier - troop.Tier) == nearest).ToList();
            return candidates.FirstOrDefault(c => c.DefaultFormationClass.FallbackClass() == wanted)
                   ?? candidates.FirstOrDefault(c => c.DefaultFormationClass.FallbackClass() == troop.DefaultFormationClass.FallbackClass())
                   ?? candidates[0];
        }

        /// <summary>
        /// The formation furthest below its share of the composition in the roster.
        /// </summary>
        private static FormationClass MostNeededClass(PartyCompositionObject composition, TroopRoster roster)
        {
            var counts = new PartyCompositionObject();
            foreach (TroopRosterElement element in roster.GetTroopRoster())
            {
                if (element.Character != null && !element.Character.IsHero)
                    counts[element.Character.DefaultFormationClass.FallbackClass()] += element.Number;
            }

            float total = _mixedClasses.Sum(c => counts[c]);
            if (total > 0f)
                counts.Scale(1f / total);

            return _mixedClasses.OrderByDescending(c => composition[c] - counts[c]).First();
        }

        /// <summary>
        /// A formation drawn with the composition's shares as chances.
        /// </summary>
        private static FormationClass RandomClass(PartyCompositionObject composition)
        {
            float roll = MBRandom.RandomFloat;
            foreach (FormationClass formationClass in _mixedClasses)
            {
                roll -= composition[formationClass];
                if (roll < 0f)
                    return formationClass;
            }

            return FormationClass.Infantry;
        }
    }
}
