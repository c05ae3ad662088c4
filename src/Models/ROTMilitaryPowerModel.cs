/*
 * Wraps the military power model and forwards every call unchanged except one. Troop power
 * computed from a troop, side and context gets a flat bonus when the troop is mounted on a dragon.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Core;

namespace ROT.Models
{
    internal class ROTMilitaryPowerModel : MilitaryPowerModel
    {
        private readonly MilitaryPowerModel _previousModel;

        public ROTMilitaryPowerModel(MilitaryPowerModel previousModel)
        {
            // Falls back to the game's default power model when no previous model is given, so the
            // field is never null.
            _previousModel = previousModel ?? new DefaultMilitaryPowerModel();
        }

        public override float GetContextModifier(CharacterObject troop, BattleSideEnum battleSideEnum, MapEvent.PowerCalculationContext context)
        {
            return _previousModel.GetContextModifier(troop, battleSideEnum, context);
        }

        public override float GetDefaultTroopPower(CharacterObject troop)
        {
            return _previousModel.GetDefaultTroopPower(troop);
        }

        public override float GetLeaderModifierInMapEvent(MapEvent mapEvent, BattleSideEnum battleSideEnum)
        {
            return _previousModel.GetLeaderModifierInMapEvent(mapEvent, battleSideEnum);
        }

        public override float GetTroopPower(CharacterObject troop, BattleSideEnum side, MapEvent.PowerCalculationContext context, float leaderModifier)
        {
            var result = _previousModel.GetTroopPower(troop, side, context, leaderModifier);
            // Every battle equipment set is scanned, and the first one with a dragon or dragonfly
            // mount adds 100 and stops the loop, so the bonus is added at most once. For example,
            // a base power of 2.5 becomes 102.5 whether one set or all sets carry a dragon.
            foreach (var equipment in troop.BattleEquipments)
            {
                var equipmentElement = equipment[EquipmentIndex.Horse];
                if (equipmentElement.Item?.HorseComponent != null && (equipmentElement.Item.HorseComponent.Monster.MonsterUsage == "dragon" || equipmentElement.Item.HorseComponent.Monster.MonsterUsage == "dragonfly"))
                {
                    result += 100;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The overload taking precomputed numbers gets no dragon bonus, since it has no troop to
        /// inspect.
        /// </summary>
        public override float GetTroopPower(float defaultTroopPower, float leaderModifier = 0, float contextModifier = 0)
        {
            return _previousModel.GetTroopPower(defaultTroopPower, leaderModifier, contextModifier);
        }
    }
}
