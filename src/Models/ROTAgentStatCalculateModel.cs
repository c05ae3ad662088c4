/*
 * Wraps another stat model and passes every call straight to it. UpdateAgentStats first lets the
 * wrapped model compute the agent's stats, then scales them down by how much plate the agent
 * spawned with. Because the penalty multiplies the values the wrapped model already set, the order
 * of those two steps matters. The player's own agent is exempt unless the plate encumbrance
 * setting is on.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace ROT.Models
{
	/// <summary>
	/// Slows the swing, ready and combat movement speed of agents wearing plate armor.
	/// </summary>
	internal class ROTAgentStatCalculateModel(AgentStatCalculateModel previousModel) : AgentStatCalculateModel
	{
		private readonly AgentStatCalculateModel _previousModel = previousModel;

		public override bool CanAgentRideMount(Agent agent, Agent targetMount)
		{
			return _previousModel.CanAgentRideMount(agent, targetMount);
		}

		public override float GetDifficultyModifier()
		{
			return _previousModel.GetDifficultyModifier();
		}

		public override float GetDismountResistance(Agent agent)
		{
			return _previousModel.GetDismountResistance(agent);
		}

		public override float GetKnockBackResistance(Agent agent)
		{
			return _previousModel.GetKnockBackResistance(agent);
		}

		public override float GetKnockDownResistance(Agent agent, StrikeType strikeType = StrikeType.Invalid)
		{
			return _previousModel.GetKnockDownResistance(agent, strikeType);
		}

		public override float GetWeaponDamageMultiplier(Agent agent, WeaponComponentData weapon)
		{
			return _previousModel.GetWeaponDamageMultiplier(agent, weapon);
		}

		public override void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData)
		{
			_previousModel.InitializeAgentStats(agent, spawnEquipment, agentDrivenProperties, agentBuildData);
		}

		public override void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties)
		{
			_previousModel.UpdateAgentStats(agent, agentDrivenProperties);

			// The player is matched by character StringId. When the setting is off, the player
			// keeps the wrapped model's stats untouched.
			if (!ROTSettings.PlayerPlateEncumbrance && agent.Character?.StringId == CharacterObject.PlayerCharacter?.StringId)
			{
				return;
			}

			// Heroes take a lighter swing and ready penalty.
			bool agentIsHero = agent.Character?.IsHero ?? false;
			// Weights are summed over three slots and total at most 1.0 for full plate in cape,
			// body and legs.
			float gearWeight = 0.0f;

			gearWeight += IsPlate(agent, EquipmentIndex.Cape) ? 0.2f : 0.0f;
			gearWeight += IsPlate(agent, EquipmentIndex.Body) ? 0.5f : 0.0f;
			gearWeight += IsPlate(agent, EquipmentIndex.Leg) ? 0.3f : 0.0f;

			// Speed Calculations
			float gearEffectOnSwingSpeed = 1f - gearWeight * (1f - (agentIsHero ? 0.9f : 0.66f));
			float gearEffectOnReloadReadySpeed = 1f - gearWeight * (1f - (agentIsHero ? 0.9f : 0.66f));
			// Combat movement always uses the 0.66 floor, so heroes get no relief here.
			float gearEffectOnCombatMoveSpeed = 1f - gearWeight * (1f - 0.66f);

			// Without any plate every factor would be exactly 1, so the stats are left as the
			// wrapped model set them.
			if (gearWeight > 0)
			{
				agentDrivenProperties.SetStat(DrivenProperty.SwingSpeedMultiplier, agentDrivenProperties.SwingSpeedMultiplier * gearEffectOnSwingSpeed);
				agentDrivenProperties.SetStat(DrivenProperty.ThrustOrRangedReadySpeedMultiplier, agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier * gearEffectOnReloadReadySpeed);
				agentDrivenProperties.SetStat(DrivenProperty.CombatMaxSpeedMultiplier, agentDrivenProperties.CombatMaxSpeedMultiplier * gearEffectOnCombatMoveSpeed);
			}
		}

		/// <summary>
		/// Reads the equipment the agent spawned with, so gear that changes during a mission does
		/// not affect the result. Empty slots and items without an armor component count as not
		/// plate.
		/// </summary>
		private bool IsPlate(Agent agent, EquipmentIndex index)
		{
			return agent?.SpawnEquipment?[index].Item?.ArmorComponent is not null
				&& agent.SpawnEquipment[index].Item.ArmorComponent.MaterialType == ArmorComponent.ArmorMaterialTypes.Plate;
		}
	}
}
