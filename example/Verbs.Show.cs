/*
 * Console verbs that print what the campaign's models compute and what the world holds. Show
 * switches on its first argument. Party, settlement, hero and faction print figures from
 * Campaign.Current.Models and then call the matching figures method, while relation, clan, item,
 * troop and camera print plain facts. List prints id=name pairs for one kind of world object. Ids
 * are resolved through the shared Find methods, which throw for an unknown id, so nothing is
 * printed for it.
 */
using System;
using System.Linq;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Encyclopedia.Pages;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Localization;

namespace Launcher
{
    // Figures: what the game models (Campaign.Current.Models, the module's where it replaced them)
    // compute for a party, a settlement or a hero, and the facts the encyclopedia shows.
    public partial class Verbs
    {
        private void AddShowVerbs()
        {
            // Missing ids default to main and main_hero, so "show party" describes the main party
            // and "show relation x" compares x with main_hero.
            Add("show", "show party|settlement|hero|troop|clan|faction|item <id>, show relation <hero> <hero>, show camera: figures the game models compute (speed, size limit, wage, food, militia, garrison...) and the facts the jobs change", a => Show(a[0], a.Length > 1 ? a[1] : "main", a.Length > 2 ? a[2] : "main_hero"));
            // With no argument, kingdoms are listed.
            Add("list", "list heroes|clans|kingdoms|settlements|parties: ids in the world", a => List(a.Length > 0 ? a[0] : "kingdoms"));
        }

        private static void Show(string what, string id, string other)
        {
            GameModels models = RequireCampaign().Models;
            switch (what)
            {
                case "party":
                    MobileParty party = FindParty(id);
                    Console.WriteLine(party.Name + " [" + party.StringId + "] led by " + party.LeaderHero?.Name + ", clan " + party.ActualClan?.Name + ", " + party.MemberRoster.TotalManCount + " men, " + party.PrisonRoster.TotalManCount + " prisoners");
                    // The base speed computed first is fed into the final-speed calculation, whose
                    // explained lines are printed next.
                    ExplainedNumber speed = models.PartySpeedModel.CalculateFinalSpeed(party, models.PartySpeedModel.CalculateBaseSpeed(party, true));
                    // Each explanation line joins its two parts and is trimmed, so an empty part
                    // leaves no stray space.
                    Console.WriteLine("  speed: " + speed.ResultNumber + ", " + string.Join(", ", speed.Lines.Select(l => (l.Item1 + " " + l.Item2).Trim())));
                    Console.WriteLine("  size limit: " + models.PartySizeLimitModel.GetPartyMemberSizeLimit(party.Party).ResultNumber + ", prisoner limit: " + models.PartySizeLimitModel.GetPartyPrisonerSizeLimit(party.Party).ResultNumber);
                    Console.WriteLine("  daily wage: " + models.PartyWageModel.GetTotalWage(party).ResultNumber);
                    // Food follows the same base-then-final pattern, and parties that do not
                    // consume food get a note.
                    Console.WriteLine("  daily food: " + models.MobilePartyFoodConsumptionModel.CalculateDailyFoodConsumptionf(party, models.MobilePartyFoodConsumptionModel.CalculateDailyBaseFoodConsumptionf(party)).ResultNumber
                        + (models.MobilePartyFoodConsumptionModel.DoesPartyConsumeFood(party) ? "" : " (does not eat)"));
                    Console.WriteLine("  roles: scout " + party.EffectiveScout?.Name + ", engineer " + party.EffectiveEngineer?.Name + ", quartermaster " + party.EffectiveQuartermaster?.Name + ", surgeon " + party.EffectiveSurgeon?.Name);
                    var tooltip = new PropertyBasedTooltipVM();
                    // The tooltip is given a copy of the roster, and its refresher builds a fresh
                    // copy each time, so the tooltip never holds the party's live roster.
                    TooltipRefresherCollection.AddPartyTroopProperties(tooltip, CopyOf(party.MemberRoster), new TextObject("{=!}Troops"), false, () => CopyOf(party.MemberRoster));
                    Console.WriteLine("  tooltip: " + string.Join(", ", tooltip.TooltipPropertyList.Select(p => p.Key + " " + p.Value)));
                    // The target shown is the target settlement when there is one, otherwise the
                    // target party.
                    Console.WriteLine("  at " + party.Position2D + (party.CurrentSettlement != null ? " in " + party.CurrentSettlement.Name : "") + ", order " + party.DefaultBehavior + " " + (party.TargetSettlement?.Name ?? party.TargetParty?.Name) + ", heading to " + party.AiBehaviorTarget);
                    // Map details are printed only when a map screen exists and has a visual for
                    // the party.
                    PartyVisual visual = MapScreen.Instance?.GetPartyVisual(party);
                    if (visual != null)
                    {
                        // A visual with child entities lists their meshes joined by +, and
                        // otherwise prints "troops".
                        Console.WriteLine("  on the map: " + Campaign.Current.MapSceneWrapper.GetTerrainTypeAtPosition(party.Position2D) + " terrain, height " + visual.StrategicEntity.GlobalPosition.z + " (water level " + visual.StrategicEntity.Scene.GetWaterLevel() + "), drawn as "
                            + (visual.StrategicEntity.ChildCount > 0 ? string.Join("+", visual.StrategicEntity.GetChildren().SelectMany(c => c.MultiMeshes).Select(m => m.Name)) : "troops") + (MapScreen.Instance.StepSoundParties.Contains(party) ? ", steps heard" : ", no steps"));
                    }

                    PartyFigures(party);
                    break;
                case "settlement":
                    Settlement settlement = FindSettlement(id);
                    Console.WriteLine(settlement.Name + " [" + settlement.StringId + "] " + (settlement.IsCastle ? "castle" : settlement.IsTown ? "town" : settlement.IsVillage ? "village" : "settlement") + " of " + settlement.OwnerClan?.Name + " (" + settlement.MapFaction?.Name + ")");
                    Console.WriteLine("  militia: " + settlement.Militia + ", daily change " + models.SettlementMilitiaModel.CalculateMilitiaChange(settlement).ResultNumber);
                    // Only settlements with a Town get the garrison, food and tournament lines.
                    if (settlement.Town != null)
                    {
                        Console.WriteLine("  garrison daily change: " + models.SettlementGarrisonModel.CalculateGarrisonChange(settlement).ResultNumber);
                        Console.WriteLine("  food daily change: " + models.SettlementFoodModel.CalculateTownFoodStocksChange(settlement.Town).ResultNumber);
                        Console.WriteLine("  tournament prize: " + Campaign.Current.GetCampaignBehavior<TournamentCampaignBehavior>().GetTournamentGame(settlement.Town).Prize?.Name);
                    }

                    if (settlement.Village != null)
                    {
                        Console.WriteLine("  bound: " + settlement.Village.Bound?.Name + ", trade bound: " + settlement.Village.TradeBound?.Name);
                    }

                    SettlementFigures(settlement);

                    break;
                case "hero":
                    Hero hero = FindHero(id);
                    // The age is truncated to whole years.
                    Console.WriteLine(hero.Name + " [" + hero.StringId + "] " + hero.HeroState + ", age " + (int)hero.Age + ", clan " + hero.Clan?.Name + ", faction " + hero.MapFaction?.Name + ", gold " + hero.Gold);
                    // The mount is the item in the horse slot of the battle equipment, left blank
                    // when that slot is empty.
                    Console.WriteLine("  relation with player: " + hero.GetRelationWithPlayer() + ", party " + hero.PartyBelongedTo?.StringId + ", in " + hero.CurrentSettlement?.Name + ", race " + hero.CharacterObject.Race + ", mount " + hero.BattleEquipment[EquipmentIndex.Horse].Item?.Name);
                    HeroFigures(hero);
                    break;
                case "relation":
                    Hero hero1 = FindHero(id);
                    Hero hero2 = FindHero(other);
                    Console.WriteLine(hero1.Name + " and " + hero2.Name + ": relation " + hero1.GetRelation(hero2));
                    break;
                case "clan":
                    // FindFaction can return a faction that is not a clan, and anything that is
                    // not a Clan is reported as "no clan".
                    Clan clan = FindFaction(id) as Clan ?? throw new ArgumentException("no clan " + id);
                    Console.WriteLine(clan.Name + " [" + clan.StringId + "] led by " + clan.Leader?.Name + ", kingdom " + clan.Kingdom?.Name + ", renown " + clan.Renown);
                    break;
                case "item":
                    ItemObject item = MBObjectManager.Instance.GetObject<ItemObject>(id) ?? throw new ArgumentException("no item " + id);
                    Console.WriteLine(item.Name + " [" + item.StringId + "] value " + item.Value + ", weight " + item.Weight);
                    // Items without weapon components print no weapon lines.
                    foreach (WeaponComponentData weapon in item.Weapons ?? new MBReadOnlyList<WeaponComponentData>())
                    {
                        Console.WriteLine("  " + weapon.WeaponClass + ": accuracy " + weapon.Accuracy + ", missile speed " + weapon.MissileSpeed + ", thrust damage " + weapon.ThrustDamage + ", thrust speed " + weapon.ThrustSpeed);
                    }

                    break;
                case "troop":
                    CharacterObject troop = CharacterObject.Find(id) ?? throw new ArgumentException("no troop " + id);
                    // Every slot of the first battle equipment set is read, and empty slots are
                    // left out of the list.
                    Console.WriteLine(troop.Name + " [" + troop.StringId + "] equipment: " + string.Join(", ", Enumerable.Range(0, (int)EquipmentIndex.NumEquipmentSetSlots).Select(i => troop.FirstBattleEquipment[i].Item?.StringId).Where(i => i != null)));
                    break;
                case "camera":
                    Console.WriteLine("map camera at " + MapScreen.Instance?.CameraPosition);
                    break;
                case "faction":
                    IFaction faction = FindFaction(id);
                    // Eliminated factions are still shown, marked as eliminated.
                    Console.WriteLine(faction.Name + " at war with: " + string.Join(", ", faction.FactionsAtWarWith.Select(f => f.Name.ToString())) + (faction.IsEliminated ? " (eliminated)" : ""));
                    if (faction is Kingdom kingdom)
                    {
                        Console.WriteLine("  ruling clan: " + kingdom.RulingClan?.Name + ", ruler " + kingdom.Leader?.Name);
                    }

                    FactionFigures(faction);
                    break;
                default:
                    throw new ArgumentException("show party|settlement|hero|troop|clan|faction|item <id>, show relation <hero> <hero>, show camera");
            }
        }

        /// <summary>
        /// The whole roster is added into a new one, so whatever the tooltip does to the copy
        /// leaves the party's roster untouched.
        /// </summary>
        private static TroopRoster CopyOf(TroopRoster roster)
        {
            var copy = new TroopRoster();
            copy.Add(roster);
            return copy;
        }

        private static void List(string what)
        {
            RequireCampaign();
            switch (what)
            {
                // Heroes come from the encyclopedia hero page's list items, using that page's ids
                // and names, rather than from a hero collection.
                case "heroes": Console.WriteLine(string.Join(", ", new DefaultEncyclopediaHeroPage().GetListItems().Select(i => i.Id + "=" + i.Name))); break;
                case "clans": Console.WriteLine(string.Join(", ", Clan.All.Select(c => c.StringId + "=" + c.Name))); break;
                case "kingdoms": Console.WriteLine(string.Join(", ", Kingdom.All.Select(k => k.StringId + "=" + k.Name))); break;
                case "settlements": Console.WriteLine(string.Join(", ", Settlement.All.Select(s => s.StringId + "=" + s.Name))); break;
                case "parties": Console.WriteLine(string.Join(", ", MobileParty.All.Select(p => p.StringId + "=" + p.Name))); break;
                default: throw new ArgumentException("list heroes|clans|kingdoms|settlements|parties");
            }
        }
    }
}
