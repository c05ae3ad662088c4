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
        public override bool CanPartyUpgradeTroopToTarget(PartyBase party, CharacterObject character, CharacterObject target)
        {
            return DoesPartyHaveRequiredItemsForUpgrade(party, target);
        }

        public override bool IsTroopUpgradeable(PartyBase party, CharacterObject character)
        {
            return character.UpgradeTargets.Length > 0;
        }

        // A target that needs an item of a category needs one in the party's inventory.
        public override bool DoesPartyHaveRequiredItemsForUpgrade(PartyBase party, CharacterObject upgradeTarget)
        {
            ItemCategory category = upgradeTarget.UpgradeRequiresItemFromCategory;
            return category == null || party.ItemRoster.Any(e => e.EquipmentElement.Item?.ItemCategory == category && e.Amount > 0);
        }

        public override bool DoesPartyHaveRequiredPerksForUpgrade(PartyBase party, CharacterObject character, CharacterObject upgradeTarget, out PerkObject requiredPerk)
        {
            requiredPerk = default;
            return false;
        }

        public override int GetXpCostForUpgrade(PartyBase party, CharacterObject characterObject, CharacterObject upgradeTarget)
        {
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
