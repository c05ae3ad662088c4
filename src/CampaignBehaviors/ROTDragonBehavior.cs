/*
 * Gives parties a daily chance of finding a non-dragon mount on steppe or plain terrain, and tells
 * whether a hero rides a mount whose monster usage is in the dragon list; FlightEnabled is saved
 * with the campaign.
 */
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;

namespace ROT.CampaignBehaviors {
    internal class ROTDragonBehavior : CampaignBehaviorBase {
        internal bool FlightEnabled;
        /// <summary>
        /// Monster usage names that mark a mount as a dragon; DragonEquipped matches against them
        /// and the daily mount roll excludes them.
        /// </summary>
        private readonly string[] _dragons = new string[] { "dragon", "dragonfly" };
        
        public override void RegisterEvents() {
            CampaignEvents.OnAfterSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);

            CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, DailyTickParty);
        }

        private void OnSessionLaunched(CampaignGameStarter starter) { }

        internal bool DragonEquipped(Hero hero){
            // Null propagation makes a null hero, an empty slot or an item without horse component
            // or monster yield null, so the method returns false.
            string monsterUsage = hero?.BattleEquipment[EquipmentIndex.ArmorItemEndSlot].Item?.HorseComponent?.Monster?.MonsterUsage;
            if (monsterUsage == null || !_dragons.Contains(monsterUsage)) {
                return false;
            }

            return true;
        }

        public override void SyncData(IDataStore dataStore) { dataStore.SyncData("FlightEnabled", ref FlightEnabled); }


        public void DailyTickParty(MobileParty party) {
            TerrainType faceTerrainType = Campaign.Current.MapSceneWrapper.GetFaceTerrainType(party.CurrentNavigationFace);
            // Continues only if the party is on steppe or plain, has the Beastwhisperer perk, and
            // a random float in [0,1) falls below the perk's primary bonus; with a bonus of 0.05,
            // about one day in twenty passes.
            if ((faceTerrainType != TerrainType.Steppe && faceTerrainType != TerrainType.Plain ||
                 !party.HasPerk(DefaultPerks.Scouting.BeastWhisperer, false)) ||
                !(MBRandom.RandomFloat < DefaultPerks.Scouting.BeastWhisperer.PrimaryBonus)) {
                return;
            }

            // Candidates are mountable items whose monster usage is missing or not a dragon name,
            // so a dragon is never found this way.
            ItemObject mount =
                TaleWorlds.CampaignSystem.Extensions.Items.All.GetRandomElementWithPredicate(x =>
                                                                       x.IsMountable && (x.HorseComponent?.Monster?.MonsterUsage == null
                                                                         || !_dragons.Contains(
                                                                             x.HorseComponent.Monster.MonsterUsage)));

            if (mount != null) {
                party.ItemRoster.AddToCounts(mount, 1);
                if (party.IsMainParty) {
                    TextObject textObject = new TextObject(
                        "{=vl9bawa7}{COUNT} {?(COUNT > 1)}{PLURAL(ANIMAL_NAME)} are{?}{ANIMAL_NAME} is{\\?} added to your party.",
                        null);
                    // COUNT is 1, so the message takes its singular form.
                    textObject.SetTextVariable("COUNT", 1);
                    textObject.SetTextVariable("ANIMAL_NAME", mount.Name);
                    InformationManager.DisplayMessage(new InformationMessage(textObject.ToString()));
                }
            }
        }
    }
}
