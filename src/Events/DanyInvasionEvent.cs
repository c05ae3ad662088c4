/*
 * A one-time campaign event that moves land, gold and allegiances to Daenerys and House Targaryen.
 * ConditionsMet lets it start only once, after 450 campaign days, and only while MainCheck passes.
 * StartEvent then shows the popup and switches the music. On each daily tick from one day after
 * the start, DailyTickEvent checks MainCheck again and, if it passes, hands over Dragonstone,
 * reassigns Targaryen-held settlements, pulls Blackwater Bay clans into the kingdom, and adjusts
 * wars and peace. It then calls CompleteEvent.
 */
using ROT.Misc;
using System;
using System.Collections.Generic;
using psai.net;
using System.Linq;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encounter;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.ViewModelCollection.GameMenu;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace ROT.Events
{
    internal class DanyInvasionEvent : EventBase
    {
        /// <summary>
        /// A fresh list is built from the kingdom's current settlements on every access. If the
        /// kingdom or its settlement collection is null, the list is empty and every Contains check
        /// below fails. Because it is rebuilt each time, checks later in the tick see ownership
        /// changes made earlier in the same tick.
        /// </summary>
        private List<Settlement> DanySettlements =>
            ROTKingdoms.HouseTargaryen?.Settlements
                ?.ToList() ?? new List<Settlement>();
        public DanyInvasionEvent() //don't forget to add this to the main subModule if you add a new event
        {
            Initialize();
        }

        public override void Initialize()
        {
            //Title of the Event Panel window
            Title = new TextObject("{=ROTOJFCuxVf}Danaerys Targaryen Invades").ToString();

            //Upper text The first screen that pops up when the event is triggered
            UpperText = new TextObject("{=ROTWvrY36jQ}The Mother of Dragons and her fleet of Unsullied and Dothraki sail for Dragonstone, her ancestral home.").ToString();

            //Lower text: The screen that pops after "continue" is hit on the first screen
            LowerText = new TextObject("{=ROTdN0eURAO}Once she arrived and her power was observed by the lords of Blackwater Bay. Many Houses pay homage and swear fealty to the rightful heir to the Iron Throne.").ToString();

            // The popup has only the Continue button; cancel is disabled and has no text.
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";

            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            //Background image:  See ROTEvents.cs for possible other images
            BackgroundImage = "event-bg";

            //Header image:  See ROTEvents.cs for existing images or make your own by adding them to the SubModule.xml like the others
            HeaderImage = "dany_invasion";
        }

        /// <summary>
        /// The checks run in order: any earlier firing blocks the event, then the day threshold,
        /// then MainCheck. For example, on campaign day 449 the date check returns false; from day
        /// 450 on, MainCheck decides.
        /// </summary>
        public override bool ConditionsMet()
        {
            // This prevents the event from triggering multiple times, once it has triggered once it won't trigger again
            if (TotalEvents > 0)
            {
                return false;
            }

            // Only allow after 450 in-game days
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(450f))
            {
                return false;
            }

            if (MainCheck())
                return true; //if the Main Check passes, we are ok to fire the event

            return false;
        }

        /// <summary>
        /// All four conditions must hold. If Daenerys is alive but no longer in the Targaryen clan,
        /// the event neither starts nor applies its changes.
        /// </summary>
        private bool MainCheck()
        {
            return (!ROTClans.IsEliminated(ROTClans.Targaryen) &&
                    !ROTKingdoms.IsEliminated(ROTKingdoms.HouseTargaryen) &&
                    ROTLords.DaenerysTargaryen.NotDeadOrWhiteWalker() &&
                    ROTLords.DaenerysTargaryen.Clan == ROTClans.Targaryen);
        }

        /// <summary>
        /// The base start runs before the popup opens. The current music is stopped before the
        /// event's own segment is played.
        /// </summary>
        public override void StartEvent()
        {
            base.StartEvent();

            OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(426);
        }

        public override void DailyTickEvent()
        {
            // Ticks return early until at least one full day has passed since EventStartTime.
            if (EventStartTime.ElapsedDaysUntilNow < 1) //only want this to run once a day
                return;

            if (MainCheck())
            {

                // Dragonstone goes to Daenerys without the siege or player-ownership checks used
                // for the grants below. The settlement also receives 1,000,000 gold, Daenerys
                // gains 3000 influence, and the settlement's health rises by 100.
                ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.DaenerysTargaryen, ROTSettlements.Dragonstone);
                GiveGoldAction.ApplyForCharacterToSettlement(ROTLords.DaenerysTargaryen, ROTSettlements.Dragonstone, 1000000, false);
                GainKingdomInfluenceAction.ApplyForDefault(ROTLords.DaenerysTargaryen, 3000f);
                IncreaseSettlementHealthAction.Apply(ROTSettlements.Dragonstone, 100f);

                // Each pair names a settlement and the clan whose leader receives it. A clan can
                // appear several times; Pono, for example, receives Meereen, Lhazosh and
                // VaesDothrak.
                var settlementGrants = new[]
                {
                (ROTSettlements.VaesDiaf, ROTClans.Moro),
                (ROTSettlements.Meereen, ROTClans.Pono),
                (ROTSettlements.Yunkai, ROTClans.Jhago),
                (ROTSettlements.Astapor, ROTClans.Qaggaz),
                (ROTSettlements.Lhazosh, ROTClans.Pono),
                (ROTSettlements.Hesh, ROTClans.Moro),
                (ROTSettlements.Elyria, ROTClans.TargaryenAegon),
                (ROTSettlements.Tolos, ROTClans.TargaryenAegon),
                (ROTSettlements.Mantarys, ROTClans.TargaryenAegon),
                (ROTSettlements.VaesDothrak, ROTClans.Pono),
                (ROTSettlements.VaesEfe, ROTClans.Moro),
                (ROTSettlements.Oros, ROTClans.TargaryenAegon),
                (ROTSettlements.Draconys, ROTClans.Adory),
                (ROTSettlements.ArNoy, ROTClans.Adory),
                (ROTSettlements.Qohor, ROTClans.Talordis),
                (ROTSettlements.VaesAthjikhari, ROTClans.Jhago),
                (ROTSettlements.VaesLeisi, ROTClans.Jhago),
                (ROTSettlements.Mardosh, ROTClans.Amai),
                (ROTSettlements.Kyth, ROTClans.Lozar),
                (ROTSettlements.Saath, ROTClans.Amai),
                (ROTSettlements.Dorgoil, ROTClans.Talordis),
                (ROTSettlements.Rathylar, ROTClans.Lozar),
                (ROTSettlements.VaesKhadokh, ROTClans.Moro),
                (ROTSettlements.Ifequeveron, ROTClans.Lo),
                (ROTSettlements.AshefaAthaozar, ROTClans.Talordis),
                (ROTSettlements.Sarys, ROTClans.Amai)
            };

                foreach (var (settlement, newOwnerClan) in settlementGrants)
                {
                    // A grant is skipped if the settlement is not currently Targaryen-held, if the
                    // player's clan owns it, if its owner sits in a kingdom the player rules, if
                    // it is under siege, or if the receiving clan is eliminated.
                    if (DanySettlements.Contains(settlement) &&
                        settlement.OwnerClan != Clan.PlayerClan &&
                        !IsPlayerKing(settlement.OwnerClan) &&
                        !settlement.IsUnderSiege &&
                        !ROTClans.IsEliminated(newOwnerClan))
                    {
                        ChangeOwnerOfSettlementAction.ApplyByDefault(newOwnerClan.Leader, settlement);
                    }
                }

                // Borash Kingdom
                if (DanySettlements.Contains(ROTSettlements.Borash) &&
                   ROTSettlements.Borash.OwnerClan != Clan.PlayerClan &&
                   !ROTSettlements.Borash.IsUnderSiege &&
                   ROTLords.YezzanZoQaggaz.NotDeadOrWhiteWalker())
                {
                    // Borash goes directly to a named hero rather than to a clan leader. This
                    // branch does not apply the IsPlayerKing check.
                    ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.YezzanZoQaggaz, ROTSettlements.Borash);
                }

                // This is null when King's Landing has no owner or its owner's map faction is not
                // a Kingdom. A null value fails both equality tests, so it takes the eight-clan
                // branch.
                var kingsLandingOwnerKingdom = ROTSettlements.KingsLanding.Owner?.MapFaction as Kingdom;

                // These start empty, but the two branches below are complements, so exactly one of
                // them always fills each array.
                Clan[] vassalsToJoin = Array.Empty<Clan>();
                (Clan vassal, Settlement settlement)[] vassalPairs = Array.Empty<(Clan, Settlement)>();

                // Vassals joining for each kingdom
                if (kingsLandingOwnerKingdom != ROTKingdoms.Dragonstone &&
                    kingsLandingOwnerKingdom != ROTKingdoms.Stormlands)
                {
                    // This is the larger set, used when King's Landing is not held by Dragonstone
                    // or Stormlands.
                    vassalsToJoin = new[]
                    {
                    ROTClans.Staunton,
                    ROTClans.Brune,
                    ROTClans.Massey,
                    ROTClans.Fell,
                    ROTClans.BarEmmon,
                    ROTClans.Celtigar,
                    ROTClans.Velaryon,
                    ROTClans.Sunglass
                };
                }
                else if (kingsLandingOwnerKingdom == ROTKingdoms.Dragonstone ||
                    kingsLandingOwnerKingdom == ROTKingdoms.Stormlands)
                {
                    // When Dragonstone or Stormlands holds King's Landing, only three clans
                    // defect.
                    vassalsToJoin = new[]
                    {
                    ROTClans.Brune,
                    ROTClans.Celtigar,
                    ROTClans.Velaryon
                    };
                }

                foreach (var vassal in vassalsToJoin)
                {
                    if (!ROTClans.IsEliminated(vassal) &&
                        !IsPlayerKing(vassal))
                    {
                        // Each surviving clan outside a player-ruled kingdom defects to House
                        // Targaryen.
                        ChangeKingdomAction.ApplyByJoinToKingdomByDefection(vassal, ROTKingdoms.HouseTargaryen, true);
                    }
                }

                // Vassal pairs for each kingdom
                if (kingsLandingOwnerKingdom != ROTKingdoms.Dragonstone &&
                    kingsLandingOwnerKingdom != ROTKingdoms.Stormlands)
                {
                    // Each pair gives a settlement to that clan's leader.
                    vassalPairs = new[]
                    {
                    (ROTClans.Celtigar, ROTSettlements.CeltigarKeep),
                    (ROTClans.Velaryon, ROTSettlements.Hull),
                    (ROTClans.Massey, ROTSettlements.Stonedance),
                    (ROTClans.Brune, ROTSettlements.DyreDen),
                    (ROTClans.MormontJorah, ROTSettlements.RooksRest),
                    (ROTClans.SelmyBarristan, ROTSettlements.HaystackHall),
                    (ROTClans.BarEmmon, ROTSettlements.SharpPoint),
                    (ROTClans.Sunglass, ROTSettlements.Sweetwater)
                };
                }
                else if (kingsLandingOwnerKingdom == ROTKingdoms.Dragonstone ||
                    kingsLandingOwnerKingdom == ROTKingdoms.Stormlands)
                {
                    // This reduced set drops Massey and BarEmmon and gives SharpPoint to
                    // SelmyBarristan instead of HaystackHall.
                    vassalPairs = new[]
                    {
                    (ROTClans.Celtigar, ROTSettlements.CeltigarKeep),
                    (ROTClans.Velaryon, ROTSettlements.Hull),
                    (ROTClans.Brune, ROTSettlements.DyreDen),
                    (ROTClans.MormontJorah, ROTSettlements.RooksRest),
                    (ROTClans.SelmyBarristan, ROTSettlements.SharpPoint),
                    (ROTClans.Sunglass, ROTSettlements.Sweetwater)
                };

                }

                foreach (var (by, to) in vassalPairs)
                {
                    // The receiving clan must be alive and outside a player-ruled kingdom. The
                    // target settlement must not be under siege, and its current owner must be
                    // neither the player's clan nor in a player-ruled kingdom.
                    if (!ROTClans.IsEliminated(by) &&
                        !to.IsUnderSiege &&
                        !IsPlayerKing(by) &&
                        to.OwnerClan != Clan.PlayerClan &&
                        !IsPlayerKing(to.OwnerClan))
                    {
                        // Change ownership of the settlement to the vassal clan
                        ChangeOwnerOfSettlementAction.ApplyByDefault(by.Leader, to);

                    }
                }

                var daenerysAlliedKingdoms = new[]
                {
                    ROTKingdoms.HouseTargaryenAegon,
                    ROTKingdoms.DothrakiHorde,
                    ROTKingdoms.Sarnor, ROTKingdoms.Qohor,
                    ROTKingdoms.Volantis,
                    ROTKingdoms.Norvos,
                    ROTKingdoms.Lorath,
                    ROTKingdoms.Braavos,
                    ROTKingdoms.Pentos,
                    ROTKingdoms.Myr,
                    ROTKingdoms.Lys,
                    ROTKingdoms.Tyrosh,
                    ROTKingdoms.YiTiExiles
                };

                // Peace is made only with listed kingdoms that still exist and are currently at
                // war with House Targaryen.
                foreach (var k in daenerysAlliedKingdoms)
                {
                    if (!ROTKingdoms.IsEliminated(k) &&
                        FactionManager.IsAtWarAgainstFaction(ROTKingdoms.HouseTargaryen, k))
                        MakePeaceAction.Apply(ROTKingdoms.HouseTargaryen, k);
                }

                // War on the Westerlands is declared whenever that kingdom is not eliminated.
                if (!ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands))
                    DeclareWarAction.ApplyByDefault(ROTKingdoms.HouseTargaryen, ROTKingdoms.Westerlands);

                // War on Dragonstone or Stormlands depends on which clan holds King's Landing at
                // this moment.
                if (!ROTKingdoms.Dragonstone.IsEliminated && ROTClans.BaratheonStannis == ROTSettlements.KingsLanding.OwnerClan)
                    DeclareWarAction.ApplyByDefault(ROTKingdoms.HouseTargaryen, ROTKingdoms.Dragonstone);
                if (!ROTKingdoms.Stormlands.IsEliminated && ROTClans.BaratheonRenly == ROTSettlements.KingsLanding.OwnerClan)
                    DeclareWarAction.ApplyByDefault(ROTKingdoms.HouseTargaryen, ROTKingdoms.Stormlands);

                // The invasion hook is raised only after every ownership, allegiance and diplomacy
                // change above has been applied.
                ROTEvents.OnDaenerysInvasion();
            }

            // This runs whether or not MainCheck passed. If the check fails at tick time, the
            // event ends without applying any of its changes.
            CompleteEvent();
        }

        /// <summary>
        /// This returns true only when the player's clan rules a kingdom and c belongs to that same
        /// kingdom. That includes the player's own clan when it is the ruler.
        /// </summary>
        private bool IsPlayerKing(Clan c) =>
    Clan.PlayerClan.Kingdom != null &&
    Clan.PlayerClan.Kingdom.RulingClan == Clan.PlayerClan &&
    c.Kingdom == Clan.PlayerClan.Kingdom;


        /// <summary>
        /// This always returns true, so nothing interrupts the event once it has started.
        /// </summary>
        public override bool ConditionsHold()
        {
            return true;
        }

        /// <summary>
        /// Pressing Continue only closes the popup; all of the event's changes come from
        /// DailyTickEvent.
        /// </summary>
        public override void HandleDoneButton()
        {
        }
    }
}
