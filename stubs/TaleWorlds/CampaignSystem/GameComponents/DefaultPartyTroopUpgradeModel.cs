// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartyTroopUpgradeModel : PartyTroopUpgradeModel
    {
        // A troop can be upgraded to a target when the party holds an item of the category the
        // target needs.
        public override bool CanPartyUpgradeTroopToTarget(PartyBase party, CharacterObject character, CharacterObject target)
        {
            // Only the required item category is checked here, whereas the game's model also
            // checks the party's gold, the troop's experience and any required perk.
            return DoesPartyHaveRequiredItemsForUpgrade(party, target);
        }

        public override bool IsTroopUpgradeable(PartyBase party, CharacterObject character)
        {
            return character.UpgradeTargets.Length > 0;
        }

        public override bool DoesPartyHaveRequiredItemsForUpgrade(PartyBase party, CharacterObject upgradeTarget)
        {
            return upgradeTarget.UpgradeRequiresItemFromCategory == null || party.ItemRoster.Any(e => e.EquipmentElement.Item?.ItemCategory == upgradeTarget.UpgradeRequiresItemFromCategory && e.Amount > 0);
        }

        public override bool DoesPartyHaveRequiredPerksForUpgrade(PartyBase party, CharacterObject character, CharacterObject upgradeTarget, out PerkObject requiredPerk)
        {
            requiredPerk = default;
            // No perk is ever required in this stub.
            return true;
        }

        public override int GetXpCostForUpgrade(PartyBase party, CharacterObject characterObject, CharacterObject upgradeTarget)
        {
            // Upgrading costs no experience here, whereas in the game the cost grows with the
            // troop's tier.
            return 0;
        }

        public override int GetGoldCostForUpgrade(PartyBase party, CharacterObject characterObject, CharacterObject upgradeTarget)
        {
            return 0;
        }

        public override int GetSkillXpFromUpgradingTroops(PartyBase party, CharacterObject troop, int numberOfTroops)
        {
            return 0;
        }

        public override float GetUpgradeChanceForTroopUpgrade(Hero partyLeaderHero, CharacterObject character, int upgradeTargetIndex)
        {
            return 0;
        }
    }
}
