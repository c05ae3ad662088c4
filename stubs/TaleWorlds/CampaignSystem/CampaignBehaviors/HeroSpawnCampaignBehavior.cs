// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class HeroSpawnCampaignBehavior : CampaignBehaviorBase
    {
        private int _spawnedMinorFactionHeroes;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, OnDailyTickClan);
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, OnNewGameCreated);
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, SpawnMinorFactionHeroesAtStart);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, SpawnLordParties);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, TeleportHeroes);
        }

        // Each town and village gets a notable, made from the world's merchant character.
        private void OnNewGameCreated(CampaignGameStarter starter)
        {
            foreach (Settlement settlement in Settlement.All.Where(s => s.IsTown || s.IsVillage).ToList())
            {
                Hero notable = HeroCreator.CreateHeroAtOccupation(Occupation.Merchant, settlement);
                if (notable != null)
                {
                    notable.IsNotable = true;
                    settlement.Notables.Add(notable);
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnDailyTickClan(Clan clan)
        {
            if (clan.IsMinorFaction)
            {
                SpawnMinorFactionHeroes(clan, false);
            }
        }

        // A new game gives each minor faction its first heroes.
        private void SpawnMinorFactionHeroesAtStart(CampaignGameStarter starter)
        {
            foreach (Clan clan in Clan.All.Where(c => c.IsMinorFaction).ToList())
            {
                SpawnMinorFactionHeroes(clan, true);
            }
        }

        // A lord with no party and no settlement (a fugitive too) turns up in a settlement, active.
        private void TeleportHeroes()
        {
            foreach (Hero hero in Hero.AllAliveHeroes.Where(h => h.IsLord && (h.IsActive || h.IsFugitive) && h.PartyBelongedTo == null && h.CurrentSettlement == null && h != Hero.MainHero).ToList())
            {
                Settlement settlement = FindASuitableSettlementToTeleportForHero(hero);
                if (settlement != null)
                {
                    EnterSettlementAction.ApplyForCharacterOnly(hero, settlement);
                    hero.ChangeState(Hero.CharacterStates.Active);
                }
            }
        }

        // A lord who lost the party he led (taken prisoner) and is free in a settlement again
        // raises a new one there, of his clan's troops.
        private void SpawnLordParties()
        {
            foreach (Hero hero in Hero.AllAliveHeroes.Where(h => h.IsLord && h.IsActive && h.PartyBelongedTo == null && h.CurrentSettlement != null && h.Clan.WarPartyComponents.Any(c => c.Leader == h)).ToList())
            {
                var party = new MobileParty(hero.StringId + "_party_" + MobileParty.All.Count) { Name = new TextObject("{=!}" + hero.Name + "'s Party"), PartyComponent = new WarPartyComponent(hero.Clan, hero) };
                party.InitializeMobilePartyAroundPosition(hero.Clan.DefaultPartyTemplate ?? hero.Culture.DefaultPartyTemplate, hero.CurrentSettlement.GatePosition, 0f);
                party.MemberRoster.AddToCounts(hero.CharacterObject, 1, true);
                party.ChangePartyLeader(hero);
                EnterSettlementAction.ApplyForParty(party, hero.CurrentSettlement);
                CampaignEventDispatcher.Instance.OnMobilePartyCreated(party);
            }
        }

        private void SpawnMinorFactionHeroes(Clan clan, bool firstTime)
        {
            if (clan != null)
            {
                _spawnedMinorFactionHeroes++;
            }
        }

        // The first fortification of the hero's faction, or else the first town.
        private Settlement FindASuitableSettlementToTeleportForHero(Hero hero, float minimumScore = 0f)
        {
            return Settlement.All.FirstOrDefault(s => s.IsFortification && s.MapFaction == hero.MapFaction) ?? Town.AllTowns.FirstOrDefault()?.Settlement;
        }
    }
}
