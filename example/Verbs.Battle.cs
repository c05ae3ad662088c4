/*
 * Registers verbs for battles, deaths, diplomacy, gold, perks and inventory, and carries each one
 * out by calling the campaign's action and screen classes directly. Battle either starts a raid or
 * wall assault through StartBattleAction or builds a field-battle MapEvent by hand, and keeps it
 * in _lastBattle. EndBattle then finishes the player's map event or, failing that, that remembered
 * battle. Arguments are resolved through FindHero, FindParty, FindSettlement and FindFaction, and
 * most verbs print a bracketed line showing the result.
 */
using System;
using System.Linq;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.CampaignSystem.ViewModelCollection.Party;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;

namespace Launcher
{
    // Battles on the map, deaths and wars, as the host starts and ends them.
    public partial class Verbs
    {
        private void AddBattleVerbs()
        {
            // The attacker id defaults to "main" when only one argument is given.
            Add("battle", "battle <party, hero, village or besieged settlement id> [attacker party or hero id]: the main party (or the given party) attacks that party, raids that village or assaults that settlement's walls (a map event starts)", a => Battle(a[0], a.Length > 1 ? a[1] : "main"));
            // With no argument, or any word other than exactly "lose", the player wins.
            Add("endbattle", "endbattle win|lose: ends the player's map event (map event ended, player battle end)", a => EndBattle(a.Length == 0 || a[0] != "lose"));
            Add("kill", "kill <hero id>: the hero is murdered", a => KillCharacterAction.ApplyByMurder(FindHero(a[0])));
            Add("war", "war <faction> <faction>: the first declares war on the second (kingdom or clan ids)", a => War(a[0], a[1], true));
            Add("relation", "relation <hero id> <change>: changes the player's relation with a hero", a => ChangeRelationAction.ApplyPlayerRelation(FindHero(a[0]), int.Parse(a[1])));
            Add("gold", "gold <amount>: gives the player gold", a => GiveGoldAction.ApplyBetweenCharacters(null, Hero.MainHero, int.Parse(a[0])));
            Add("perk", "perk <perk id>: the player gets a perk, e.g. perk BeastWhisperer, perk Breeder", a => GivePerk(a[0]));
            // An unknown item id throws rather than adding nothing; the count defaults to 1.
            Add("give", "give <item id> [count]: puts items in the main party's inventory", a => MobileParty.MainParty.ItemRoster.AddToCounts(MBObjectManager.Instance.GetObject<ItemObject>(a[0]) ?? throw new ArgumentException("no item " + a[0]), a.Length > 1 ? int.Parse(a[1]) : 1));
            Add("party", "party [execute <prisoner hero id>]: opens the party screen (troops with their upgrades, prisoners); execute: the player executes that prisoner on it", a => Party(a));
            Add("inventory", "inventory: opens the inventory screen (items, the hero's weapon slots and their warnings)", _ => InventoryManager.OpenScreenAsInventory());
            Add("equip", "equip <item id>: the player equips an item (a horse or dragon in the mount slot, a weapon in the first slot), as on the inventory screen", a => Equip(a[0]));
            Add("siege", "siege <party or hero id> <settlement id>: that party lays siege to the settlement", a => Siege(a[0], a[1]));
            Add("capture", "capture <hero id>: the main party takes the hero prisoner", a => TakePrisonerAction.Apply(PartyBase.MainParty, FindHero(a[0])));
            Add("join", "join <kingdom id> [rule]: the player's clan joins a kingdom (and becomes its ruling clan)", a => Join(a[0], a.Length > 1 && a[1] == "rule"));
            Add("peace", "peace <faction> <faction>: the two make peace", a => War(a[0], a[1], false));
        }

        /// <summary>
        /// Static, so every Verbs instance shares it; it holds the last battle started here even
        /// when the player is not in it, so endbattle can still finish it.
        /// </summary>
        private static MapEvent _lastBattle;

        private static void Battle(string id, string attackerId)
        {
            MobileParty attacker = FindParty(attackerId);
            // A village id means a raid and a besieged settlement means a wall assault; in both
            // cases the map event is read back from the attacker after the action creates it. Any
            // other id is looked up as a party.
            if (Settlement.Find(id) is Settlement village && village.IsVillage)
            {
                StartBattleAction.ApplyStartRaid(attacker, village);
                _lastBattle = attacker.MapEvent;
                Console.WriteLine("[battle] " + attacker.Name + " raids " + village.Name);
                return;
            }

            if (Settlement.Find(id) is Settlement besieged && besieged.IsUnderSiege)
            {
                StartBattleAction.ApplyStartAssaultAgainstWalls(attacker, besieged);
                _lastBattle = attacker.MapEvent;
                Console.WriteLine("[battle] " + attacker.Name + " assaults " + besieged.Name);
                return;
            }

            MobileParty enemy = FindParty(id);
            // Only the hand-built field battle refuses to start while either side already has a
            // map event.
            if (attacker.MapEvent != null || enemy.MapEvent != null)
            {
                throw new InvalidOperationException("already in a battle; endbattle first");
            }

            // Setting each party's MapEventSide puts it on that side; PlayerSide is fixed to
            // attacker even when the main party is not involved.
            var mapEvent = new MapEvent { EventType = MapEvent.BattleTypes.FieldBattle, PlayerSide = BattleSideEnum.Attacker };
            attacker.MapEventSide = mapEvent.AttackerSide;
            enemy.MapEventSide = mapEvent.DefenderSide;
            _lastBattle = mapEvent;
            // Only when the main party attacks does this become the player's map event, with a
            // PlayerEncounter started, set up between the two parties and initialised, in that
            // order.
            if (attacker.IsMainParty)
            {
                MapEvent.PlayerMapEvent = mapEvent;
                PlayerEncounter.Start();
                PlayerEncounter.Current.SetupFields(attacker.Party, enemy.Party);
                PlayerEncounter.Init();
            }

            Console.WriteLine("[battle] " + attacker.Name + " (" + attacker.MemberRoster.TotalManCount + ") attacks " + enemy.Name + " (" + enemy.MemberRoster.TotalManCount + ")");
            // Announced only after both sides and any encounter are set, so handlers already see
            // both parties assigned.
            CampaignEventDispatcher.Instance.OnMapEventStarted(mapEvent, attacker.Party, enemy.Party);
            Console.WriteLine(MapEvent.PlayerMapEvent == mapEvent ? "[battle] the player takes part" : "[battle] the player is not in it");
            if (MapEvent.PlayerMapEvent == mapEvent)
            {
                PlayerEncounter.Update();
            }
        }

        private static void War(string id1, string id2, bool war)
        {
            IFaction faction1 = FindFaction(id1);
            IFaction faction2 = FindFaction(id2);
            if (war)
            {
                DeclareWarAction.ApplyByDefault(faction1, faction2);
            }
            else
            {
                MakePeaceAction.Apply(faction1, faction2);
            }

            // The printed state is read from FactionManager after the action, not taken from the
            // war flag.
            Console.WriteLine("[diplomacy] " + faction1.Name + " and " + faction2.Name + (FactionManager.IsAtWarAgainstFaction(faction1, faction2) ? " are at war" : " are at peace"));
        }

        private static void Siege(string partyId, string settlementId)
        {
            MobileParty party = FindParty(partyId);
            Settlement settlement = FindSettlement(settlementId);
            // The party is moved to the settlement's gate before the SiegeEvent is created; the
            // new event is not kept here.
            party.Position2D = settlement.GatePosition;
            new SiegeEvent(settlement, party);
        }

        private static void Join(string kingdomId, bool rule)
        {
            // A faction that is a clan rather than a kingdom is rejected.
            Kingdom kingdom = FindFaction(kingdomId) as Kingdom ?? throw new ArgumentException("no kingdom " + kingdomId);
            ChangeKingdomAction.ApplyByJoinToKingdom(Clan.PlayerClan, kingdom);
            if (rule)
            {
                ChangeRulingClanAction.Apply(kingdom, Clan.PlayerClan);
            }

            // The leader is read after the ruling-clan change, so it reflects the new ruler.
            Console.WriteLine("[kingdom] " + Clan.PlayerClan.Name + " is in " + Clan.PlayerClan.Kingdom?.Name + (rule ? ", ruled by " + kingdom.Leader?.Name : ""));
        }

        private static void Equip(string itemId)
        {
            ItemObject item = MBObjectManager.Instance.GetObject<ItemObject>(itemId) ?? throw new ArgumentException("no item " + itemId);
            // Horses, body armour and head armour get their own slots; any other type, e.g. a
            // sword or a shield, goes to Weapon0 and replaces what is there.
            EquipmentIndex slot = item.Type == ItemObject.ItemTypeEnum.Horse ? EquipmentIndex.Horse
                : item.Type == ItemObject.ItemTypeEnum.BodyArmor ? EquipmentIndex.Body
                : item.Type == ItemObject.ItemTypeEnum.HeadArmor ? EquipmentIndex.Head
                : EquipmentIndex.Weapon0;
            // The skill requirement is checked first; a failing item prints its difficulty and
            // skill and leaves the equipment unchanged.
            if (!InventoryLogic.CanCharacterUseItem(Hero.MainHero, item))
            {
                Console.WriteLine("[inventory] " + item.Name + " needs " + item.Difficulty + " " + item.RelevantSkill.StringId + "; not equipped");
                return;
            }

            Hero.MainHero.BattleEquipment[slot] = new EquipmentElement(item);
            Console.WriteLine("[inventory] " + item.Name + " equipped in " + slot);
        }

        private static void Party(string[] args)
        {
            RequireCampaign();
            // The screen is opened first because the prisoner is picked from its view model.
            PartyScreenManager.OpenScreenAsNormal();
            if (args.Length > 1 && args[0] == "execute")
            {
                Hero hero = FindHero(args[1]);
                // The hero's character must be on the main party's prisoner list and is made the
                // current character before the execute command runs.
                PartyCharacterVM prisoner = PartyScreenManager.PartyVM.MainPartyPrisoners.FirstOrDefault(p => p.Character == hero.CharacterObject) ?? throw new ArgumentException(hero.Name + " is not a prisoner of the main party");
                PartyScreenManager.PartyVM.CurrentCharacter = prisoner;
                prisoner.ExecuteExecuteTroop();
            }
        }

        private static void GivePerk(string id)
        {
            // Collects every static PerkObject property on DefaultPerks' nested types; the first
            // whose StringId equals the argument or ends with it wins, so "perk Breeder" matches
            // any id ending in Breeder.
            PerkObject perk = typeof(DefaultPerks).GetNestedTypes().SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static))
                .Where(p => p.PropertyType == typeof(PerkObject)).Select(p => (PerkObject)p.GetValue(null))
                .FirstOrDefault(p => p.StringId == id || p.StringId.EndsWith(id)) ?? throw new ArgumentException("no perk " + id);
            RequireCampaign();
            Hero.MainHero.SetPerkValue(perk, true);
            Console.WriteLine("[perk] " + Hero.MainHero.Name + " has " + perk.StringId);
        }

        private static void EndBattle(bool playerWon)
        {
            // The player's map event comes first, then the remembered battle if it is not
            // finished; with neither, it throws.
            MapEvent mapEvent = MapEvent.PlayerMapEvent ?? (_lastBattle?.IsFinished == false ? _lastBattle : null) ?? throw new InvalidOperationException("no battle; battle <party> first");
            // Cleared whichever event is chosen, so a second endbattle finds only the player's map
            // event.
            _lastBattle = null;
            bool playerBattle = mapEvent == MapEvent.PlayerMapEvent;
            Console.WriteLine("[battle] " + (playerWon ? "won" : "lost"));
            // The winner is given as a side: PlayerSide on a win, its opposite on a loss; for a
            // field battle built in Battle, PlayerSide is the attacker.
            mapEvent.FinishBattle(playerWon ? mapEvent.PlayerSide : mapEvent.PlayerSide.GetOppositeSide());
            // playerBattle was taken before FinishBattle ran, so the encounter is updated and
            // finished only for a battle that started as the player's.
            if (playerBattle)
            {
                PlayerEncounter.Update();
                PlayerEncounter.Finish();
            }
        }
    }
}
