/*
 * Wraps the combat simulation model and forwards every call unchanged except one. A simulated hit
 * by a troop mounted on a dragon deals a fixed damage value from the settings instead of the
 * computed one.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace ROT.Models
{
    internal class ROTCombatSimulationModel : CombatSimulationModel
    {
        private readonly CombatSimulationModel _previousModel;
        /// <summary>
        /// Monster usage names that mark a mount as a dragon. They are matched exactly and
        /// case-sensitively against the monster of the horse slot item.
        /// </summary>
        private readonly string[] _dragons = new[] {"dragon", "dragonfly"};

        public ROTCombatSimulationModel(CombatSimulationModel previousModel)
        {
            // Falls back to the game's default simulation model when no previous model is given,
            // so the field is never null.
            _previousModel = previousModel ?? new DefaultCombatSimulationModel();
        }

        public override (float, float) GetBattleAdvantage(PartyBase defenderParty, PartyBase attackerParty,
            MapEvent.BattleTypes mapEventType, Settlement settlement)
        {
            return _previousModel.GetBattleAdvantage(defenderParty, attackerParty, mapEventType, settlement);
        }

        public override float GetMaximumSiegeEquipmentProgress(Settlement settlement)
        {
            return _previousModel.GetMaximumSiegeEquipmentProgress(settlement);
        }

        public override int GetNumberOfEquipmentsBuilt(Settlement settlement)
        {
            return _previousModel.GetNumberOfEquipmentsBuilt(settlement);
        }

        public override float GetSettlementAdvantage(Settlement settlement)
        {
            return _previousModel.GetSettlementAdvantage(settlement);
        }

        public override (int, int) GetSimulationRoundsForBattle(MapEvent mapEvent, int numDefenders, int numAttackers)
        {
            return _previousModel.GetSimulationRoundsForBattle(mapEvent, numDefenders, numAttackers);
        }

        public override int SimulateHit(CharacterObject strikerTroop, CharacterObject struckTroop,
            PartyBase strikerParty, PartyBase struckParty, float strikerAdvantage, MapEvent battle)
        {
            // The base damage is always computed first, but it is discarded when the striker rides
            // a dragon.
            var damage = _previousModel.SimulateHit(strikerTroop, struckTroop, strikerParty, struckParty,
                strikerAdvantage, battle);
            
            // Only the horse slot of the striker's Equipment is checked. For example, a computed
            // hit of 35 by a dragon rider becomes ROTSettings.DragonDamageScaling whatever the
            // target, party or advantage.
            var item = strikerTroop.Equipment[EquipmentIndex.Horse].Item;
            return item != null && _dragons.Contains(item.HorseComponent.Monster.MonsterUsage)
                ? ROTSettings.DragonDamageScaling
                : damage;
        }
    }
}
