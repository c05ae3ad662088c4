/*
 * Helpers for mission code. CreateFakeBlow builds a zero-damage blow so that ShipSystem can kill
 * an agent through Agent.Die. CollectChildrenEntitiesWithTag searches an entity's subtree for
 * tagged entities, and ShipSystem uses it to find markers, sails and spawn points.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
    internal static class BattleHelper
    {
        /// <summary>
        /// Builds a blunt blow with zero inflicted damage, aimed at the receiver's head-look bone
        /// at eye height, in the receiver's look direction. DamageCalculated is set so the blow is
        /// taken as already resolved.
        /// </summary>
        public static Blow CreateFakeBlow(Agent receiver, Agent attacker)
        {
            var blow = new Blow(attacker.Index);
            blow.DamageType = DamageTypes.Blunt; // Dummy
            blow.BoneIndex = receiver.Monster.HeadLookDirectionBoneIndex;
            blow.GlobalPosition = receiver.Position;
            blow.GlobalPosition.z += receiver.GetEyeGlobalHeight();
            blow.BaseMagnitude = 1f;
            blow.WeaponRecord.FillAsMeleeBlow(null, null, -1, -1);
            blow.InflictedDamage = 0;
            blow.SwingDirection = receiver.LookDirection;
            blow.Direction = blow.SwingDirection;
            blow.DamageCalculated = true;
            return blow;
        }

        /// <summary>
        /// Searches depth-first and returns matches in visit order. The starting entity's own tag
        /// is never tested. A null entity gives an empty list rather than throwing.
        /// </summary>
        public static List<GameEntity> CollectChildrenEntitiesWithTag(this GameEntity entity, string tag)
        {
            List<GameEntity> list = new List<GameEntity>();
            if (entity is null)
            {
                return list;
            }
            foreach (GameEntity child in entity.GetChildren())
            {
                if (child.HasTag(tag))
                {
                    list.Add(child);
                }
                if (child.ChildCount > 0)
                {
                    // Recurses into each child that has children, so tagged descendants at any
                    // depth are collected.
                    list.AddRange(CollectChildrenEntitiesWithTag(child, tag));
                }
            }
            return list;
        }
    }
}
