/*
 * Sells household troops at a fixed set of settlements, each served by a castellan who waits in
 * the lord's hall. On session launch a settlement-to-config map is filled. Keep and castle menu
 * options then open the hall scene with that castellan, and a dialog chain runs intro, reply,
 * recruit or decline, and farewell. Recruiting shows two inquiries in turn, first the troop and
 * then the count, and charges RecruitmentCost gold per troop. Entry into the chain is gated on the
 * map holding the current settlement and on the conversation partner being its castellan. Whether
 * the recruit button is clickable is decided separately by the buy line's clickable condition.
 */
using Helpers;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using ROT.Misc;
using SandBox;

namespace ROT.CampaignBehaviors
{
    internal partial class ROTHouseTroopsBehavior: CampaignBehaviorBase
    {
        /// <summary>
        /// Per-settlement recruitment data: the troop sold, the castellan who sells it, the clans
        /// whose leader's relation gates buying, and the relation threshold.
        /// </summary>
        private class ROTHouseTroopsConfig
        {
            internal string BasicTroopID;
            internal string CastellanID;
            /// <summary>
            /// May be empty, as for the Red Keep. The dialog and clickable checks then find no clan
            /// leader to test relation against.
            /// </summary>
            internal Clan[] Clans;
            internal int MinimumRelation;

            /// <summary>
            /// Both properties look the character up by string id on every access, so nothing is
            /// cached between calls.
            /// </summary>
            internal CharacterObject BasicTroop => CharacterObject.Find(BasicTroopID);
            internal CharacterObject Castellan => CharacterObject.Find(CastellanID);

            /// <summary>
            /// Wraps the single clan in a one-element array so both constructors share Init and
            /// every config holds an array.
            /// </summary>
            internal ROTHouseTroopsConfig(string basicTroopID, string castellanID, Clan clan, int minimumRelation = 30)
            {
                var clans = new Clan[] { clan };
                Init(basicTroopID, castellanID, clans, minimumRelation);
            }

            internal ROTHouseTroopsConfig(string basicTroopID, string castellanID, Clan[] clans, int minimumRelation = 30)
            {
                Init(basicTroopID, castellanID, clans, minimumRelation);
            }

            private void Init(string basicTroopID, string castellanID, Clan[] clans, int minimumRelation)
            {
                BasicTroopID = basicTroopID;
                CastellanID = castellanID;
                Clans = clans;
                MinimumRelation = minimumRelation;
            }
        }

        /// <summary>
        /// Settlements with an entry here are the only ones where a castellan spawns, the menu
        /// option shows and the intro line can appear.
        /// </summary>
        private readonly Dictionary<Settlement, ROTHouseTroopsConfig> _castellans = new();

        private int RecruitmentCost
        {
            get
            {
                // Red Keep troops cost 500 gold each and all others 200. The price is read
                // from the current settlement every time, so it must still be entered when the
                // purchase is confirmed.
                if (Settlement.CurrentSettlement == ROTSettlements.RedKeep)
                {
                    return 500;
                }

                return 200;
            }
        }

        public override void RegisterEvents()
        {
            // The session listener builds the map and registers menus and dialog. The spawn
            // listener places the castellan whenever a settlement's locations are populated.
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.LocationCharactersAreReadyToSpawnEvent.AddNonSerializedListener(this, LocationCharactersAreReadyToSpawn);
        }

        /// <summary>
        /// The castellan waits in the lord's hall of the settlement he serves.
        /// </summary>
        private void LocationCharactersAreReadyToSpawn(Dictionary<string, int> unusedUsablePointCount)
        {
            // Settlement.CurrentSettlement is null outside a settlement, and IsCastellanPresent
            // turns that into an early return.
            Settlement settlement = Settlement.CurrentSettlement;
            if (!IsCastellanPresent(settlement))
                return;

            // Uses the same "lordshall" location id that the menu options open, so the castellan
            // stands in the scene the player is sent to, at a "sp_notable" spawn point.
            ROTUtilities.AddToLocation(settlement.LocationComplex?.GetLocationWithId("lordshall"), _castellans[settlement].Castellan, "sp_notable");
        }

        /// <summary>
        /// The null test must come first: Dictionary.ContainsKey throws on a null key, and
        /// CurrentSettlement can be null.
        /// </summary>
        private bool IsCastellanPresent(Settlement settlement)
        {
            if (settlement is null || !_castellans.ContainsKey(settlement))
            {
                return false;
            }

            return true;
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            // Each entry gives the troop id, the castellan id, the clan or clans, and a required
            // relation of 30. Dictionary.Add throws on a duplicate key, so each settlement may
            // appear only once and this method must run once per behavior instance.
            _castellans.Add(ROTSettlements.Winterfell, new("stark_levy", "rodrik_cassel", ROTClans.Stark, 30));
            _castellans.Add(ROTSettlements.WhiteHarbor, new("whiteharbor_levy", "bartimus", ROTClans.Manderly, 30));
            _castellans.Add(ROTSettlements.MormontKeep, new("mormont_woodswoman", "duncan", ROTClans.Mormont, 30));
            _castellans.Add(ROTSettlements.Cerwin, new("cerwyn_levy", "roy", ROTClans.Cerwyn, 30));
            _castellans.Add(ROTSettlements.Sunspear, new("martell_levy", "manfrey", ROTClans.Martell, 30));
            _castellans.Add(ROTSettlements.Yronwood, new("yronwood_levy", "cletus", ROTClans.Yronwood, 30));
            _castellans.Add(ROTSettlements.Pyke, new("greyjoy_footman", "erik_ironmaker", ROTClans.Greyjoy, 30));
            _castellans.Add(ROTSettlements.Lannisport, new("lannister_levy", "lucion_lannister", ROTClans.Lannister, 30));
            // Lannisport and Casterly Rock share the Lannister clan but sell different troops and
            // have different castellans. Values may repeat; only the keys must be unique.
            _castellans.Add(ROTSettlements.CasterlyRock, new("casterly_guard", "damion_lannister", ROTClans.Lannister, 30));
            _castellans.Add(ROTSettlements.TheEyrie, new("arryn_levy", "nestor_royce", ROTClans.Arryn, 30));
            _castellans.Add(ROTSettlements.Runestone, new("royce_footman", "samwell_stone", ROTClans.Royce, 30));
            _castellans.Add(ROTSettlements.Riverrun, new("tully_footman", "desmond", ROTClans.Tully, 30));
            _castellans.Add(ROTSettlements.Hull, new("velaryon_shipman", "aurane", ROTClans.Velaryon, 30));
            // Storm's End lists two clans. The relation and eliminated checks use the first clan
            // in this order that is not eliminated.
            _castellans.Add(ROTSettlements.StormsEnd, new("baratheon_footman", "stephen", new Clan[] { ROTClans.BaratheonRenly, ROTClans.BaratheonStannis }, 30));
            _castellans.Add(ROTSettlements.Highgarden, new("tyrell_footman", "igon", ROTClans.Tyrell, 30));
            _castellans.Add(ROTSettlements.EvenfallHall, new("tarth_militia", "goodwin", ROTClans.Tarth, 30));
            _castellans.Add(ROTSettlements.Oldtown, new("hightower_levy", "logan", ROTClans.Hightower, 30));
            _castellans.Add(ROTSettlements.Hornhill, new("tarly_footman", "james", ROTClans.Tarly, 30));
            _castellans.Add(ROTSettlements.Karhold, new("freehouses_levy", "arnolf", ROTClans.Karstark, 30));
            _castellans.Add(ROTSettlements.TheTwins, new("frey_levy", "merrett", ROTClans.Frey, 30));
            _castellans.Add(ROTSettlements.Dreadfort, new("bolton_levy", "walton", ROTClans.Bolton, 30));
            _castellans.Add(ROTSettlements.LastHearth, new("umber_levy", "hother", ROTClans.Umber, 30));
            _castellans.Add(ROTSettlements.CleganesKeep, new("clegane_levy", "joss", ROTClans.Clegane, 30));
            // The Red Keep has no clan. Recruitment there is gated instead by the throne checks in
            // the dialog and clickable conditions.
            _castellans.Add(ROTSettlements.RedKeep, new("kingsguard_page", "ronald", System.Array.Empty<Clan>(), 30));
            _castellans.Add(ROTSettlements.Blackhaven, new("dondarion_levy", "beric", ROTClans.Dondarrion, 30));
            _castellans.Add(ROTSettlements.Starfall, new("dayne_levy", "daynecast", ROTClans.Dayne, 30));
            _castellans.Add(ROTSettlements.DeepwoodMotte, new("glover_levy", "glovercast", ROTClans.Glover, 30));
            _castellans.Add(ROTSettlements.CeltigarKeep, new("celtigar_levy", "celtigarcast", ROTClans.Celtigar, 30));
            _castellans.Add(ROTSettlements.TenTowers, new("harlaw_levy", "harlawcast", ROTClans.Harlaw, 30));
            _castellans.Add(ROTSettlements.RaventreeHall, new("blackwood_levy", "blackwoodcast", ROTClans.Blackwood, 30));
            _castellans.Add(ROTSettlements.Stonehedge, new("bracken_levy", "brackencast", ROTClans.Bracken, 30));

            // Setting the leave type to Conversation marks the option as one that starts a
            // conversation. The condition also fills CASTELLAN for the label and hides the option
            // where the map has no entry.
            starter.AddGameMenuOption("town_keep", "speak_to_castellan", "{=ROTuh6IwBYs}Speak to {CASTELLAN}",
                (MenuCallbackArgs args) =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Conversation;
                    if (IsCastellanPresent(Settlement.CurrentSettlement))
                    {
                        var config = _castellans[Settlement.CurrentSettlement];
                        MBTextManager.SetTextVariable("CASTELLAN", config.Castellan.Name);
                        return true;
                    }
                    
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // The wall level selects which scene variant of the lord's hall is loaded. The
                    // castellan is passed as the character the mission opens with.
                    var wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                    var location = Settlement.CurrentSettlement.LocationComplex.GetLocationWithId("lordshall");
                    string sceneName = location.GetSceneName(wallLevel);
                    CampaignMission.OpenTownCenterMission(sceneName, location, _castellans[Settlement.CurrentSettlement].Castellan, wallLevel, null);
                },
                false,
                1
            );

            // Same visibility rule as the keep option, but attached to the castle menu.
            starter.AddGameMenuOption("castle", "speak_to_castellan", "{=ROTuh6IwBYs}Speak to {CASTELLAN}",
                (MenuCallbackArgs args) =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Conversation;
                    if (IsCastellanPresent(Settlement.CurrentSettlement))
                    {
                        var config = _castellans[Settlement.CurrentSettlement];
                        MBTextManager.SetTextVariable("CASTELLAN", config.Castellan.Name);
                        return true;
                    }

                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    var wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                    var location = Settlement.CurrentSettlement.LocationComplex.GetLocationWithId("lordshall");
                    string sceneName = location.GetSceneName(wallLevel);
                    // Towns open the hall through the town-center mission and castles through the
                    // indoor mission. Both use the scene and location resolved above.
                    if (Settlement.CurrentSettlement.IsTown)
                    {
                        CampaignMission.OpenTownCenterMission(sceneName, location, _castellans[Settlement.CurrentSettlement].Castellan, wallLevel, null);
                    }
                    else
                    {
                        CampaignMission.OpenIndoorMission(sceneName, wallLevel, location, _castellans[Settlement.CurrentSettlement].Castellan);
                    }
                },
                false,
                1
            );

            // Leads from the standard "start" state into the ask state at priority 100. Requiring
            // the partner's StringId to match this settlement's castellan id keeps other
            // characters in the hall from offering the line.
            starter.AddPlayerLine(
                "house_troops_start",
                "start",
                "house_troops_castellan_ask",
                "{=!}{INTRO}",
                delegate
                {
                    if (!IsCastellanPresent(Settlement.CurrentSettlement))
                    {
                        return false;
                    }

                    var config = _castellans[Settlement.CurrentSettlement];

                    // Only the castellan's id is compared, so the line appears for any
                    // conversation with that character while the player is in this settlement.
                    if (_castellans[Settlement.CurrentSettlement].CastellanID == CharacterObject.OneToOneConversationCharacter.StringId)
                    {
                        if (Settlement.CurrentSettlement == ROTSettlements.RedKeep)
                        {
                            MBTextManager.SetTextVariable("INTRO", new TextObject("{=ROTFnCtTLT5}I need more men for my personal retinue. Can you show me your Kingsguard candidates?"));
                        }
                        else
                        {
                            MBTextManager.SetTextVariable("INTRO", new TextObject("{=ROTMXXIJoGB}I'm interested in recruiting some of your household guard."));
                        }
                        return true;
                    }

                    return false;
                },
                null,
                100
            );

            // Once the partner is the castellan, this always returns true. The text differs by
            // branch, but the conversation always moves on to the buy state, where the clickable
            // condition decides whether buying is allowed.
            starter.AddDialogLine(
                "house_troops_castellan_ask",
                "house_troops_castellan_ask",
                "house_troops_castellan_buy",
                "{=!}{RESPONSE}",
                delegate
                {
                    if (!IsCastellanPresent(Settlement.CurrentSettlement))
                    {
                        return false;
                    }

                    var config = _castellans[Settlement.CurrentSettlement];

                    if (_castellans[Settlement.CurrentSettlement].CastellanID == CharacterObject.OneToOneConversationCharacter.StringId)
                    {
                        // Branches are tested in order: Red Keep, player-owned settlement, all
                        // clans eliminated, relation high enough, otherwise refusal. For example,
                        // at Storm's End with the Renly clan eliminated and the Stannis leader at
                        // relation 40, the fourth branch names the Stannis leader.
                        TextObject response = TextObject.Empty;
                        if (Settlement.CurrentSettlement == ROTSettlements.RedKeep)
                        {
                            // At the Red Keep the player's kingdom must be the one holding the
                            // settlement. A leader of some other kingdom gets the "wrong country"
                            // reply, and anyone else is dismissed.
                            if (Settlement.CurrentSettlement.MapFaction != Clan.PlayerClan.Kingdom)
                            {
                                if (Hero.MainHero.IsKingdomLeader)
                                {
                                    response = new TextObject("{=ROTBsWh88Yk}You appear to be the {?HERO.GENDER}queen{?}king{\\?} of the wrong country. Try conquering Westeros and then get back to me.");
                                    StringHelpers.SetCharacterProperties("HERO", CharacterObject.PlayerCharacter, response);
                                }
                                else
                                {
                                    response = new TextObject("{=ROTcFcwAzuP}I'm sorry, who are you? Stop wasting my time.");
                                }
                            } 
                            else if (!Hero.MainHero.IsKingdomLeader)
                            {
                                response = new TextObject("{=ROTp6af6InK}Apologies, my {?HERO.GENDER}lady{?}lord{\\?}, but Kingsguard are for...well, kings.");
                                StringHelpers.SetCharacterProperties("HERO", CharacterObject.PlayerCharacter, response);
                            }
                            else
                            {
                                response = new TextObject("{=ROTrfbpOkDs}Of course, Your Grace. How many men do you need?");
                            }
                        }
                        else if (Settlement.CurrentSettlement.OwnerClan == Clan.PlayerClan)
                        {
                            response = new TextObject("{=ROTWygEtNQN}Seeing as you are the {?HERO.GENDER}lady{?}lord{\\?} of {SETTLEMENT}, our men are at your disposal.");
                            response.SetTextVariable("SETTLEMENT", Settlement.CurrentSettlement.Name);
                            StringHelpers.SetCharacterProperties("HERO", CharacterObject.PlayerCharacter, response);
                        }
                        else if (config.Clans.Count() > 0 && config.Clans.All(c => ROTClans.IsEliminated(c)))
                        {
                            response = new TextObject("{=ROTvRCIhuWK}Although House {HOUSE} is no more, I still train men for the right price.");
                            response.SetTextVariable("HOUSE", config.Clans.First().Name);
                        }
                        else if (config.Clans.Count() > 0 && config.Clans.FirstOrDefault(c => !ROTClans.IsEliminated(c))?.Leader.GetRelation(Hero.MainHero) >= config.MinimumRelation)
                        {
                            response = new TextObject("{=ROTKGiTQYbS}My {?HERO.GENDER}lady{?}lord{\\?} {HERO.NAME} holds you in high regard. Our men will serve under you, for a price.");
                            StringHelpers.SetCharacterProperties("HERO", config.Clans.FirstOrDefault(c => !ROTClans.IsEliminated(c))?.Leader.CharacterObject, response);
                        }
                        else
                        {
                            response = new TextObject("{=ROTWfNc0seF}I'm afraid not.");
                        }
                        // The chosen text goes into the global RESPONSE variable, which the line's
                        // "{=!}{RESPONSE}" template displays.
                        MBTextManager.SetTextVariable("RESPONSE", response);
                        return true;
                    }

                    return false;
                }
            );

            // The condition always passes and only picks the label. Both this line and the decline
            // line lead to the castellan's closing reply.
            starter.AddPlayerLine(
                "house_troops_castellan_buy",
                "house_troops_castellan_buy",
                "house_troops_castellan_thanks_bro",
                "{=!}[{LABEL}]",
                delegate
                {
                    if (Settlement.CurrentSettlement == ROTSettlements.RedKeep)
                    {
                        MBTextManager.SetTextVariable("LABEL", new TextObject("{=ROTv4Ybv3p2}Recruit Kingsguards"));
                    }
                    else
                    {
                        MBTextManager.SetTextVariable("LABEL", new TextObject("{=ROTn0EYu9tw}Recruit Household Troops"));
                    }

                    return true;
                },
                delegate
                {
                    // The first inquiry offers one element, the configured basic troop. It uses
                    // the CharacterObject itself as the identifier so the next step can cast it
                    // back.
                    var config = _castellans[Settlement.CurrentSettlement];
                    string title = new TextObject("{=ROT4861O2g7}Which troops would you like to recruit?").ToString();
                    var options = new List<InquiryElement>
                    {
                        new(
                            config.BasicTroop,
                            config.BasicTroop.Name.ToString(),
                            new(CharacterCode.CreateFrom(config.BasicTroop))
                        ),
                    };
                    MBInformationManager.ShowMultiSelectionInquiry(
                        new(
                            titleText: title,
                            descriptionText: string.Empty,
                            inquiryElements: options,
                            isExitShown: true,
                            minSelectableOptionCount: 1,
                            maxSelectableOptionCount: 1,
                            affirmativeText: GameTexts.FindText("str_next").ToString(),
                            negativeText: GameTexts.FindText("str_cancel").ToString(),
                            affirmativeAction: (List<InquiryElement> l) =>
                            {
                                // With exactly one selection required, the list holds one element
                                // when this runs, and its identifier is the troop added below.
                                var troop = (CharacterObject)l.FirstOrDefault()?.Identifier;
                                var image = new ImageIdentifier(CharacterCode.CreateFrom(troop));
                                // Each count is enabled only if the hero's gold covers it. With
                                // 3000 gold outside the Red Keep, 1, 5 and 10 (200, 1000, 2000)
                                // are enabled and 25 (5000) is disabled. The hint text shows each
                                // price.
                                var opts = new List<int> { 1, 5, 10, 25, 50, 100 }
                                    .ConvertAll(i => new InquiryElement(
                                        i,
                                        i.ToString(),
                                        image,
                                        Hero.MainHero.Gold >= RecruitmentCost * i,
                                        new TextObject("{=!}{GOLD_ICON}" + (RecruitmentCost * i).ToString()).ToString()
                                    ));
                                MBInformationManager.ShowMultiSelectionInquiry(
                                    new(
                                        titleText: title,
                                        descriptionText: string.Empty,
                                        inquiryElements: opts,
                                        isExitShown: true,
                                        minSelectableOptionCount: 1,
                                        maxSelectableOptionCount: 1,
                                        affirmativeText: GameTexts.FindText("str_done").ToString(),
                                        negativeText: GameTexts.FindText("str_cancel").ToString(),
                                        affirmativeAction: (List<InquiryElement> e) =>
                                        {
                                            // Only the counts 1, 5, 10, 25, 50 and 100 are
                                            // offered, so the selected identifier always unboxes
                                            // to int. The cost is read again here rather than
                                            // captured, so it follows the settlement current at
                                            // confirm time: 25 troops cost 12500 gold at the Red
                                            // Keep and 5000 elsewhere.
                                            int count = (int)e.FirstOrDefault().Identifier;
                                            // Passing a negative amount to the main hero with no
                                            // giver takes the cost from the hero's gold.
                                            GiveGoldAction.ApplyBetweenCharacters(
                                                null,
                                                Hero.MainHero,
                                                -RecruitmentCost * count,
                                                disableNotification: false
                                            );
                                            // The bought troops join the main party only after the
                                            // gold has been taken.
                                            MobileParty.MainParty.AddElementToMemberRoster(troop, count);
                                        },
                                        negativeAction: null
                                    )
                                );
                            },
                            negativeAction: null
                        )
                    );
                },
                priority: 100,
                clickableCondition: (out TextObject explanation) => {
                    // Checks run in order: enlistment, Red Keep throne, settlement ownership,
                    // relation, siege. Only a false result sets an explanation, which the game
                    // shows on the disabled option.
                    explanation = TextObject.Empty;
                    var config = _castellans[Settlement.CurrentSettlement];

                    // Enlistment blocks buying everywhere, including settlements the player owns,
                    // because this check comes first.
                    if (SubModule.EnlistmentBehavior.IsEnlisted)
                    {
                        explanation = new TextObject("{=ROT9Zgfh9Ue}You cannot recruit house troops while enlisted.");
                        return false;
                    }

                    if (Settlement.CurrentSettlement == ROTSettlements.RedKeep)
                    {
                        // The player's kingdom must hold the Red Keep and be led by the main hero.
                        // The ?. covers a player clan with no kingdom, whose null leader never
                        // equals the hero.
                        if (Settlement.CurrentSettlement.MapFaction != Clan.PlayerClan.Kingdom || Clan.PlayerClan.Kingdom?.Leader != Hero.MainHero)
                        {
                            explanation = new TextObject("{=ROTGVe53bMf}Only a king who sits on the Iron Throne can recruit Kingsguards.");
                            return false;
                        }
                    }

                    // The owner shortcut returns before the relation and siege checks, so buying
                    // at an owned settlement is never blocked by either.
                    if (Settlement.CurrentSettlement.OwnerClan == Clan.PlayerClan)
                    {
                        return true;
                    }

                    // If every clan is eliminated, or the array is empty, no clan is found. The
                    // relation gate is then skipped and anyone may buy for gold.
                    var clan = config.Clans.FirstOrDefault(c => !ROTClans.IsEliminated(c));
                    if (clan is not null && !ROTClans.IsEliminated(clan) && clan.Leader.GetRelation(Hero.MainHero) < config.MinimumRelation)
                    {
                        explanation = new TextObject("{=ROTWag6klti}{CASTELLAN.NAME} cannot allow you to recruit household troops because their {?HERO.GENDER}lady{?}lord{\\?}, {HERO.NAME}, does not know you well enough ({RELATION}).");
                        // RELATION is filled with the required threshold, not the player's current
                        // relation.
                        explanation.SetTextVariable("RELATION", config.MinimumRelation);
                        StringHelpers.SetCharacterProperties("HERO", clan.Leader.CharacterObject, explanation);
                        StringHelpers.SetCharacterProperties("CASTELLAN", config.Castellan, explanation);
                        return false;
                    }

                    // This check is reached only at settlements the player does not own.
                    if (Settlement.CurrentSettlement.IsUnderSiege)
                    {
                        explanation = new TextObject("{=ROTOcTmHomW}You cannot recruit house troops during a siege.");
                        return false;
                    }

                    return true;
                }
            );

            // The decline option has no condition, so it is always offered next to the recruit
            // option.
            starter.AddPlayerLine(
                "house_troops_castellan_nah",
                "house_troops_castellan_buy",
                "house_troops_castellan_thanks_bro",
                "{=D33fIGQe}Never mind."
            );

            // Both branches of the buy state end here, and this reply closes the conversation.
            starter.AddDialogLine(
                "house_troops_castellan_thanks_bro",
                "house_troops_castellan_thanks_bro",
                "end",
                "{=dzXaXKaC}Very well."
            );
        }

        /// <summary>
        /// Nothing is saved or loaded. The map is rebuilt from the fixed table each time a session
        /// launches.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }
    }
}
