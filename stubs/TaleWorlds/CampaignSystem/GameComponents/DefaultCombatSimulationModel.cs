// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    /// <summary>
    /// Advantages are fixed at 1 and each hit deals 20 times the advantage, whereas the game's
    /// model works them out from the troops and parties.
    /// </summary>
    public class DefaultCombatSimulationModel : CombatSimulationModel
    {
        public override (float, float) GetBattleAdvantage(PartyBase defenderParty, PartyBase attackerParty, MapEvent.BattleTypes mapEventType, Settlement settlement)
        {
            return (1f, 1f);
        }

        public override float GetMaximumSiegeEquipmentProgress(Settlement settlement)
        {
            return 0f;
        }

        public override int GetNumberOfEquipmentsBuilt(Settlement settlement)
        {
            return 0;
        }

        public override float GetSettlementAdvantage(Settlement settlement)
        {
            return 1f;
        }

        // Each healthy man of a side strikes once a round.
        public override (int, int) GetSimulationRoundsForBattle(MapEvent mapEvent, int numDefenders, int numAttackers)
        {
            return (System.Math.Max(1, numDefenders), System.Math.Max(1, numAttackers));
        }

        public override int SimulateHit(CharacterObject strikerTroop, CharacterObject struckTroop, PartyBase strikerParty, PartyBase struckParty, float strikerAdvantage, MapEvent battle)
        {
            return (int)(20f * strikerAdvantage);
        }
    }
}
