// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultMilitaryPowerModel : MilitaryPowerModel
    {
        public override float GetContextModifier(CharacterObject troop, BattleSideEnum battleSideEnum, MapEvent.PowerCalculationContext context)
        {
            return 0f;
        }

        public override float GetDefaultTroopPower(CharacterObject troop)
        {
            // Every troop has power 1 in this stub, whereas the game's model rates a troop by its
            // tier and by whether it is a hero or mounted.
            return 1f;
        }

        public override float GetLeaderModifierInMapEvent(MapEvent mapEvent, BattleSideEnum battleSideEnum)
        {
            return 0f;
        }

        public override float GetTroopPower(CharacterObject troop, BattleSideEnum side, MapEvent.PowerCalculationContext context, float leaderModifier)
        {
            return GetTroopPower(GetDefaultTroopPower(troop), leaderModifier, GetContextModifier(troop, side, context));
        }

        public override float GetTroopPower(float defaultTroopPower, float leaderModifier = 0, float contextModifier = 0)
        {
            return defaultTroopPower * (1f + leaderModifier) * (1f + contextModifier);
        }
    }
}
