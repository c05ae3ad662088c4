// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    public class CampaignEventDispatcher
    {
        public static CampaignEventDispatcher Instance { get; } = new CampaignEventDispatcher();

        public void AiHourlyTick(MobileParty party, PartyThinkParams partyThinkParams)
        {
            CampaignEvents.AiHourlyTickEvent.Invoke(party, partyThinkParams);
        }

        public void CanHeroDie(Hero hero, KillCharacterAction.KillCharacterActionDetail causeOfDeath, ref bool result)
        {
            CampaignEvents.CanHeroDieEvent.Invoke(hero, causeOfDeath, ref result);
        }

        // The campaign's daily tick of a clan: its gold changes through the finance model, then the listeners hear of it.
        public void DailyTickClan(Clan clan)
        {
            // In this stub the dispatcher changes the leader's gold itself before raising the
            // event; the game's dispatcher only passes each call on to its listeners.
            clan.Leader?.ChangeHeroGold((int)Campaign.Current.Models.ClanFinanceModel.CalculateClanGoldChange(clan, false, true).ResultNumber);
            CampaignEvents.DailyTickClanEvent.Invoke(clan);
        }

        // The campaign's daily tick: the kingdoms' pending decisions are voted on, then the listeners hear of it.
        public void DailyTick()
        {
            // Resolving decisions here is stub work as well; the game's dispatcher does not vote
            // on decisions, it only notifies listeners.
            foreach (Kingdom kingdom in Kingdom.All.ToList())
            {
                foreach (KingdomDecision decision in kingdom.UnresolvedDecisions.ToList())
                {
                    kingdom.UnresolvedDecisions.Remove(decision);
                    decision.Resolve();
                }
            }
            CampaignEvents.DailyTickEvent.Invoke();
        }

        public void DailyTickParty(MobileParty mobileParty)
        {
            CampaignEvents.DailyTickPartyEvent.Invoke(mobileParty);
        }

        // The campaign's daily tick of a settlement: its town or village changes first, then the listeners hear of it.
        public void DailyTickSettlement(Settlement settlement)
        {
            // The game's dispatcher does not tick towns or villages itself; this stub does so
            // before notifying.
            settlement.Town?.DailyTick();
            settlement.Village?.DailyTick();
            CampaignEvents.DailyTickSettlementEvent.Invoke(settlement);
        }

        public void OnGameMenuOpened(MenuCallbackArgs args)
        {
            CampaignEvents.GameMenuOpened.Invoke(args);
        }

        public void OnHeroCreated(Hero hero, bool isBornNaturally)
        {
            CampaignEvents.HeroCreated.Invoke(hero, isBornNaturally);
        }

        public void OnHeroPrisonerReleased(Hero hero, PartyBase party, IFaction capturerFaction, EndCaptivityDetail detail)
        {
            CampaignEvents.HeroPrisonerReleased.Invoke(hero, party, capturerFaction, detail);
        }

        // The campaign's hourly tick: each battle the player is not in goes on by one simulated round.
        public void HourlyTick()
        {
            // Simulating battle rounds from the dispatcher is stub-only; the game's dispatcher
            // just raises the hourly event.
            foreach (MapEvent mapEvent in MobileParty.All.Select(p => p.MapEvent).Where(e => e != null && !e.IsFinished && e != MapEvent.PlayerMapEvent).Distinct().ToList())
            {
                mapEvent.SimulateBattleRound();
            }
            CampaignEvents.HourlyTickEvent.Invoke();
        }

        public void OnKingdomDestroyed(Kingdom kingdom)
        {
            CampaignEvents.KingdomDestroyedEvent.Invoke(kingdom);
        }

        public void LocationCharactersAreReadyToSpawn(Dictionary<string, int> unusedUsablePointCount)
        {
            CampaignEvents.LocationCharactersAreReadyToSpawnEvent.Invoke(unusedUsablePointCount);
        }

        // A battle ends: the parties that fought may be left disorganized, then the listeners hear of it.
        public void OnMapEventEnded(MapEvent mapEvent)
        {
            // Marking parties disorganized here is stub-only; the game's dispatcher only forwards
            // the battle's end to its listeners.
            foreach (PartyBase party in mapEvent.InvolvedParties.Where(p => p.IsMobile).ToList())
            {
                party.MobileParty.SetDisorganized();
            }
            CampaignEvents.MapEventEnded.Invoke(mapEvent);
        }

        public void OnMapEventStarted(MapEvent mapEvent, PartyBase attackerParty, PartyBase defenderParty)
        {
            CampaignEvents.MapEventStarted.Invoke(mapEvent, attackerParty, defenderParty);
        }

        public void OnMobilePartyCreated(MobileParty party)
        {
            CampaignEvents.MobilePartyCreated.Invoke(party);
        }

        public void OnAfterSessionLaunched(CampaignGameStarter campaignGameStarter)
        {
            CampaignEvents.OnAfterSessionLaunchedEvent.Invoke(campaignGameStarter);
        }

        public void OnCharacterCreationIsOver()
        {
            CampaignEvents.OnCharacterCreationIsOverEvent.Invoke();
        }

        public void OnGameLoaded(CampaignGameStarter campaignGameStarter)
        {
            CampaignEvents.OnGameLoadedEvent.Invoke(campaignGameStarter);
        }

        public void OnNewGameCreated(CampaignGameStarter campaignGameStarter)
        {
            CampaignEvents.OnNewGameCreatedEvent.Invoke(campaignGameStarter);
        }

        public void OnPlayerBattleEnd(MapEvent mapEvent)
        {
            CampaignEvents.OnPlayerBattleEndEvent.Invoke(mapEvent);
        }

        public void OnSessionLaunched(CampaignGameStarter campaignGameStarter)
        {
            CampaignEvents.OnSessionLaunchedEvent.Invoke(campaignGameStarter);
        }

        public void OnSettlementOwnerChanged(Settlement settlement, bool openToClaim, Hero newOwner, Hero oldOwner, Hero capturerHero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail detail)
        {
            CampaignEvents.OnSettlementOwnerChangedEvent.Invoke(settlement, openToClaim, newOwner, oldOwner, capturerHero, detail);
        }

        public void OnTroopRecruited(Hero recruiterHero, Settlement recruitmentSettlement, Hero recruitmentSource, CharacterObject troop, int amount)
        {
            CampaignEvents.OnTroopRecruitedEvent.Invoke(recruiterHero, recruitmentSettlement, recruitmentSource, troop, amount);
        }

        public void RaidCompleted(BattleSideEnum winnerSide, RaidEventComponent raidEvent)
        {
            CampaignEvents.RaidCompletedEvent.Invoke(winnerSide, raidEvent);
        }

        public void OnSettlementEntered(MobileParty party, Settlement settlement, Hero hero)
        {
            CampaignEvents.SettlementEntered.Invoke(party, settlement, hero);
        }

        public void SiegeCompleted(Settlement siegeSettlement, MobileParty attackerParty, bool isWin, MapEvent.BattleTypes battleType)
        {
            CampaignEvents.SiegeCompletedEvent.Invoke(siegeSettlement, attackerParty, isWin, battleType);
        }

        public void Tick(float dt)
        {
            CampaignEvents.TickEvent.Invoke(dt);
        }

        public void OnWarDeclared(IFaction faction1, IFaction faction2, DeclareWarAction.DeclareWarDetail declareWarDetail)
        {
            CampaignEvents.WarDeclared.Invoke(faction1, faction2, declareWarDetail);
        }
    }
}
