/*
 * Stages a one-time campaign event in which Aegon's kingdom seizes territory and reshapes
 * alliances. ConditionsMet gates the event on three things: it has never fired, at least 400 days
 * have passed since campaign start, and MainCheck passes. StartEvent then shows the popup and
 * changes the music. A day or more later, DailyTickEvent re-runs MainCheck. If it still passes,
 * the tick hands out settlements, moves Stormlands clans into Aegon's kingdom, ends House
 * Targaryen's wars and declares Aegon's, then completes the event either way. IsPlayerKing guards
 * every transfer step, so nothing is taken from, or moved out of, a kingdom the player rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;
using psai.net;

namespace ROT.Events
{
    internal class AegonInvasionEvent : EventBase
    {
        /// <summary>
        /// Rebuilt on each access from the kingdom's current settlements, so it reflects transfers
        /// made earlier in the same tick. If the kingdom or its settlement list is null, it yields
        /// an empty list, and every grant below is skipped.
        /// </summary>
        private List<Settlement> AegonSettlements =>
            Misc.ROTKingdoms.HouseTargaryenAegon?.Settlements?.ToList() ?? new List<Settlement>();

        public AegonInvasionEvent() => Initialize();

        public override void Initialize()
        {
            Title = new TextObject("{=ROTEjHgHyLa}Aegon Makes His Move").ToString();
            UpperText = new TextObject("{=ROTOzIkJVKW}Aegon, scion of House Targaryen, has landed in the Stormlands to reclaim the Iron Throne, a seat his ancestors forged in fire and blood centuries ago. Following the Targaryen dynasty's ousting by Robert's Rebellion, Aegon seeks to restore his family's legacy.").ToString();
            LowerText = new TextObject("{=ROTVlVhc1Ae}Many houses of the Stormlands, weary of the Baratheon/Lannister reign, rally to his cause, seeing him as the rightful king to unite the realm.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "aegon";
        }

        public override bool ConditionsMet()
        {
            // TotalEvents above zero means the event has already fired, so it happens at most once
            // per campaign.
            if (TotalEvents > 0) return false;
            // Example: with the campaign starting on day 0, the event cannot fire before day 400.
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(400)) return false;
            if (MainCheck()) return true;
            return false;
        }

        /// <summary>
        /// Passes only while Aegon's clan and kingdom both survive, Aegon himself is neither dead
        /// nor a White Walker, and he still belongs to that clan. The daily tick repeats this check
        /// because any of these can change between start and execution.
        /// </summary>
        private bool MainCheck() =>
            !ROTClans.IsEliminated(Misc.ROTClans.TargaryenAegon) &&
            !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.HouseTargaryenAegon) &&
            Misc.ROTLords.AegonTargaryen.NotDeadOrWhiteWalker() &&
            Misc.ROTLords.AegonTargaryen.Clan == Misc.ROTClans.TargaryenAegon;

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(426);
        }

        public override void DailyTickEvent()
        {
            // World changes wait until at least one full day after the event started. Until then
            // each tick returns early without completing the event.
            if (EventStartTime.ElapsedDaysUntilNow < 1f) return;
            if (MainCheck())
            {
                // Storm's End goes to Aegon first, along with the gold transfer, kingdom influence
                // and settlement health, before the grants below run.
                ChangeOwnerOfSettlementAction.ApplyByDefault(Misc.ROTLords.AegonTargaryen,
                    Misc.ROTSettlements.StormsEnd);
                GiveGoldAction.ApplyForCharacterToSettlement(Misc.ROTLords.AegonTargaryen, Misc.ROTSettlements.StormsEnd,
                    1000000, false);
                GainKingdomInfluenceAction.ApplyForDefault(Misc.ROTLords.AegonTargaryen, 3000);
                IncreaseSettlementHealthAction.Apply(Misc.ROTSettlements.StormsEnd, 100f);
                // Each pair names a settlement and the clan whose leader receives it. A clan may
                // appear more than once: Maegyr, Melane, Vhassar and Qhaedar are each listed for
                // two settlements.
                foreach ((Settlement, Clan) grant in new[]
                         {
                             (Misc.ROTSettlements.Mantarys, Misc.ROTClans.Maegyr),
                             (Misc.ROTSettlements.Tolos, Misc.ROTClans.Pono),
                             (Misc.ROTSettlements.Elyria, Misc.ROTClans.Vhassar),
                             (Misc.ROTSettlements.Demongate, Misc.ROTClans.Melane),
                             (Misc.ROTSettlements.Oros, Misc.ROTClans.Qhaedar),
                             (Misc.ROTSettlements.Volantis, Misc.ROTClans.Maegyr),
                             (Misc.ROTSettlements.Borash, Misc.ROTClans.Jhago),
                             (Misc.ROTSettlements.AshefaAthaozar, Misc.ROTClans.Chovaqqo),
                             (Misc.ROTSettlements.VolonTherys, Misc.ROTClans.Vaelaros),
                             (Misc.ROTSettlements.SarMell, Misc.ROTClans.Melane),
                             (Misc.ROTSettlements.Valysar, Misc.ROTClans.Vhassar),
                             (Misc.ROTSettlements.Selhorys, Misc.ROTClans.Paenymion),
                             (Misc.ROTSettlements.AleniNaka, Misc.ROTClans.Qhaedar),
                             (Misc.ROTSettlements.Gargos, Misc.ROTClans.Lorosene),
                             (Misc.ROTSettlements.Draconys, Misc.ROTClans.Adory),
                             (Misc.ROTSettlements.ArNoy, Misc.ROTClans.Ostyrion)
                         })
                {
                    Settlement settlement = grant.Item1;
                    Clan clan = grant.Item2;
                    // A grant goes through only if all of these hold: Aegon's kingdom holds the
                    // settlement right now, the player's clan does not own it, its owner is not in
                    // a kingdom the player rules, it is not besieged, and the receiving clan
                    // survives. Otherwise ownership is left unchanged.
                    if (AegonSettlements.Contains(settlement) && settlement.OwnerClan != Clan.PlayerClan && !IsPlayerKing(settlement.OwnerClan) && !settlement.IsUnderSiege && !ROTClans.IsEliminated(clan))
                        ChangeOwnerOfSettlementAction.ApplyByDefault(clan.Leader, settlement);
                }

                // Null when King's Landing has no owner or its owner's faction is not a Kingdom.
                // Null is unequal to both named kingdoms, so it takes the first branch below.
                Kingdom owningKingdom =
                    Misc.ROTSettlements.KingsLanding.Owner?.MapFaction as Kingdom;
                Clan[] clansStorm = Array.Empty<Clan>();
                (Clan, Settlement)[]
                    attackLocations = Array.Empty<(Clan, Settlement)>();
                // The two conditions are exact opposites, so exactly one list is chosen. When
                // Dragonstone or the Stormlands hold King's Landing, Tarth and Dondarrion are left
                // out, and six clans defect instead of eight.
                if (owningKingdom != Misc.ROTKingdoms.Dragonstone &&
                    owningKingdom != Misc.ROTKingdoms.Stormlands)
                    clansStorm = new[]
                    {
                        Misc.ROTClans.Estermont,
                        Misc.ROTClans.Wylde,
                        Misc.ROTClans.Whitehead,
                        Misc.ROTClans.Mertyns,
                        Misc.ROTClans.Connington,
                        Misc.ROTClans.Tarth,
                        Misc.ROTClans.Swann,
                        Misc.ROTClans.Dondarrion
                    };
                else if (owningKingdom == Misc.ROTKingdoms.Dragonstone ||
                         owningKingdom == Misc.ROTKingdoms.Stormlands)
                    clansStorm = new[]
                    {
                        Misc.ROTClans.Estermont,
                        Misc.ROTClans.Whitehead,
                        Misc.ROTClans.Connington,
                        Misc.ROTClans.Wylde,
                        Misc.ROTClans.Mertyns,
                        Misc.ROTClans.Swann
                    };
                // Defection skips eliminated clans and any clan in a kingdom the player rules.
                foreach (Clan t in clansStorm)
                    if (!ROTClans.IsEliminated(t) && !IsPlayerKing(t))
                        ChangeKingdomAction.ApplyByJoinToKingdomByDefection(t,
                            Misc.ROTKingdoms.HouseTargaryenAegon);
                // Same split as the defection lists. The Dragonstone/Stormlands variant drops
                // Estermont's claim on Greenstone and Tarth's on EvenfallHall, leaving six
                // seizures.
                if (owningKingdom != Misc.ROTKingdoms.Dragonstone &&
                    owningKingdom != Misc.ROTKingdoms.Stormlands)
                {
                    attackLocations = new[]
                    {
                        (Misc.ROTClans.Estermont, Misc.ROTSettlements.Greenstone),
                        (Misc.ROTClans.Qaggaz, Misc.ROTSettlements.RainHouse),
                        (Misc.ROTClans.ConningtonJon, Misc.ROTSettlements.GriffinsRoost),
                        (Misc.ROTClans.Strickland, Misc.ROTSettlements.CapeWrath),
                        (Misc.ROTClans.Duckfield, Misc.ROTSettlements.Mistwood),
                        (Misc.ROTClans.Whitehead, Misc.ROTSettlements.WeepingTown),
                        (Misc.ROTClans.Tarth, Misc.ROTSettlements.EvenfallHall),
                        (Misc.ROTClans.Swann, Misc.ROTSettlements.Stonehelm)
                    };
                }
                else if (owningKingdom == Misc.ROTKingdoms.Dragonstone ||
                         owningKingdom == Misc.ROTKingdoms.Stormlands)
                {
                    attackLocations = new[]
                    {
                        (Misc.ROTClans.Whitehead, Misc.ROTSettlements.WeepingTown),
                        (Misc.ROTClans.Swann, Misc.ROTSettlements.Stonehelm),
                        (Misc.ROTClans.ConningtonJon, Misc.ROTSettlements.GriffinsRoost),
                        (Misc.ROTClans.Qaggaz, Misc.ROTSettlements.RainHouse),
                        (Misc.ROTClans.Duckfield, Misc.ROTSettlements.Mistwood),
                        (Misc.ROTClans.Strickland, Misc.ROTSettlements.CapeWrath)
                    };
                }

                foreach ((Clan, Settlement) tuple in attackLocations)
                {
                    Clan clan = tuple.Item1;
                    Settlement settlement = tuple.Item2;
                    // Each clan's leader takes its target settlement unless one of these holds:
                    // the clan is eliminated or sits in the player's kingdom, the settlement is
                    // besieged, or its owner is the player's clan or in a kingdom the player
                    // rules. Defection runs first, so a clan that just joined Aegon's kingdom is
                    // checked by its new membership.
                    if (!ROTClans.IsEliminated(clan) && !settlement.IsUnderSiege && !IsPlayerKing(clan) && settlement.OwnerClan != Clan.PlayerClan && !IsPlayerKing(settlement.OwnerClan)) ChangeOwnerOfSettlementAction.ApplyByDefault(clan.Leader, settlement);
                }

                // House Targaryen, not Aegon's kingdom, makes peace with each listed kingdom it is
                // currently at war with. Eliminated kingdoms are skipped.
                foreach (Kingdom target in new[]
                         {
                             Misc.ROTKingdoms.HouseTargaryen, Misc.ROTKingdoms.DothrakiHorde,
                             Misc.ROTKingdoms.Sarnor,
                             Misc.ROTKingdoms.Qohor, Misc.ROTKingdoms.Volantis, Misc.ROTKingdoms.Norvos,
                             Misc.ROTKingdoms.Lorath, Misc.ROTKingdoms.Braavos, Misc.ROTKingdoms.Pentos,
                             Misc.ROTKingdoms.Myr, Misc.ROTKingdoms.Lys, Misc.ROTKingdoms.Tyrosh,
                             Misc.ROTKingdoms.YiTiExiles
                         })
                    if (!Misc.ROTKingdoms.IsEliminated(target) && FactionManager.IsAtWarAgainstFaction(Misc.ROTKingdoms.HouseTargaryen, target))
                        MakePeaceAction.Apply(Misc.ROTKingdoms.HouseTargaryen, target);
                // Aegon's kingdom goes to war with the Westerlands whenever that kingdom survives.
                // It fights Dragonstone or the Stormlands only when Stannis's or Renly's clan,
                // respectively, holds King's Landing.
                if (!Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    DeclareWarAction.ApplyByDefault(Misc.ROTKingdoms.HouseTargaryenAegon,
                        Misc.ROTKingdoms.Westerlands);
                if (!Misc.ROTKingdoms.Dragonstone.IsEliminated)
                    if (Misc.ROTClans.BaratheonStannis == Misc.ROTSettlements.KingsLanding.OwnerClan)
                        DeclareWarAction.ApplyByDefault(Misc.ROTKingdoms.HouseTargaryenAegon,
                            Misc.ROTKingdoms.Dragonstone);
                if (!Misc.ROTKingdoms.Stormlands.IsEliminated)
                    if (Misc.ROTClans.BaratheonRenly == Misc.ROTSettlements.KingsLanding.OwnerClan)
                        DeclareWarAction.ApplyByDefault(Misc.ROTKingdoms.HouseTargaryenAegon,
                            Misc.ROTKingdoms.Stormlands);

                // Raised only after every transfer and declaration above has been applied.
                ROTEvents.OnAegonInvasion();
            }

            // Reached on every tick past the one-day wait, so the event completes even when
            // MainCheck fails and nothing changes.
            CompleteEvent();
        }

        /// <summary>
        /// True when the player's clan rules a kingdom and the given clan belongs to that same
        /// kingdom, which includes the player's clan itself. False whenever the player's clan is
        /// not a ruler.
        /// </summary>
        private bool IsPlayerKing(Clan c) =>
            Clan.PlayerClan.Kingdom != null && Clan.PlayerClan.Kingdom.RulingClan == Clan.PlayerClan &&
            c.Kingdom == Clan.PlayerClan.Kingdom;


        public override bool ConditionsHold() => true;
        
        public override void HandleDoneButton()
        {
        }
    }
}
