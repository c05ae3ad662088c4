/*
 * Decorates the troop upgrade model it is given: every check asks that previous model first and
 * then adds one rule. The item check also demands a mount of the needed category that is not a
 * dragon. The per-target check needs both the previous answer and that item check. The per-troop
 * check needs the previous answer and at least one upgrade target that passes the per-target
 * check. Perks, costs, XP and chances pass through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace ROT.Models
{
    /// <summary>
    /// Wraps the previous troop upgrade model: a dragon (or dragonfly) in the party's inventory
    /// never counts as the mount an upgrade needs, the same rule the upgrade screen applies in
    /// DisableUpgradeIfOnlyDragons.
    /// </summary>
    internal class ROTTroopUpgradeModel : PartyTroopUpgradeModel
    {
        /// <summary>
        /// Usages are compared after lowercasing, so these entries must stay lowercase.
        /// </summary>
        private static readonly List<string> _dragonUsages = new List<string> { "dragon", "dragonfly" };

        /// <summary>
        /// Every member calls it, so it must not be null.
        /// </summary>
        private readonly PartyTroopUpgradeModel _previousModel;

        public ROTTroopUpgradeModel(PartyTroopUpgradeModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override bool CanPartyUpgradeTroopToTarget(PartyBase party, CharacterObject character, CharacterObject target)
        {
            return _previousModel.CanPartyUpgradeTroopToTarget(party, character, target) &&
                   DoesPartyHaveRequiredItemsForUpgrade(party, target);
        }

        public override bool IsTroopUpgradeable(PartyBase party, CharacterObject character)
        {
            return _previousModel.IsTroopUpgradeable(party, character) &&
                   character.UpgradeTargets.Any(target => CanPartyUpgradeTroopToTarget(party, character, target));
        }

        public override bool DoesPartyHaveRequiredItemsForUpgrade(PartyBase party, CharacterObject upgradeTarget)
        {
            if (!_previousModel.DoesPartyHaveRequiredItemsForUpgrade(party, upgradeTarget))
                return false;

            ItemCategory category = upgradeTarget.UpgradeRequiresItemFromCategory;
            // With no required category, or no party or roster to look in, the previous model's
            // answer stands.
            if (category == null || party?.ItemRoster == null)
                return true;

            // Only a mount of the required category that is not a dragon meets the requirement.
            return party.ItemRoster.Any(x =>
                x.EquipmentElement.Item != null
                && x.EquipmentElement.Item.HasHorseComponent
                && x.EquipmentElement.Item.ItemCategory == category
                && !IsDragon(x.EquipmentElement.Item)
                && x.Amount > 0);
        }

        public override bool DoesPartyHaveRequiredPerksForUpgrade(PartyBase party, CharacterObject character, CharacterObject upgradeTarget, out PerkObject requiredPerk)
        {
            return _previousModel.DoesPartyHaveRequiredPerksForUpgrade(party, character, upgradeTarget, out requiredPerk);
        }

        public override int GetXpCostForUpgrade(PartyBase party, CharacterObject characterObject, CharacterObject upgradeTarget)
        {
            return _previousModel.GetXpCostForUpgrade(party, characterObject, upgradeTarget);
        }

        public override int GetGoldCostForUpgrade(PartyBase party, CharacterObject characterObject, CharacterObject upgradeTarget)
        {
            return _previousModel.GetGoldCostForUpgrade(party, characterObject, upgradeTarget);
        }

        public override int GetSkillXpFromUpgradingTroops(PartyBase party, CharacterObject troop, int numberOfTroops)
        {
            return _previousModel.GetSkillXpFromUpgradingTroops(party, troop, numberOfTroops);
        }

        public override float GetUpgradeChanceForTroopUpgrade(Hero partyLeaderHero, CharacterObject character, int upgradeTargetIndex)
        {
            return _previousModel.GetUpgradeChanceForTroopUpgrade(partyLeaderHero, character, upgradeTargetIndex);
        }

        private static bool IsDragon(ItemObject item)
        {
            // With no horse component or no monster the usage is null, which is not a dragon.
            string usage = item.HorseComponent?.Monster?.MonsterUsage;
            return usage != null && _dragonUsages.Contains(usage.ToLower());
        }
    }
}
