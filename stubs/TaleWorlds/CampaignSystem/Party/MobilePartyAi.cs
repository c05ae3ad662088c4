// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.Party
{
    public class MobilePartyAi
    {
        private readonly MobileParty _mobileParty;

        public MobilePartyAi(MobileParty mobileParty)
        {
            _mobileParty = mobileParty;
        }

        public bool IsDisabled { get; private set; }

        public bool DoNotMakeNewDecisions { get; private set; }

        public void DisableAi()
        {
            IsDisabled = true;
        }

        public void EnableAi()
        {
            IsDisabled = false;
        }

        public void SetDoNotMakeNewDecisions(bool doNotMakeNewDecisions)
        {
            DoNotMakeNewDecisions = doNotMakeNewDecisions;
        }

        // The party's hourly think: the behaviours scored for it in the AI hourly tick, of which the
        // best becomes its order; a patrol's next point becomes its target.
        internal void HourlyTick()
        {
            if (IsDisabled || DoNotMakeNewDecisions || _mobileParty.IsMainParty)
            {
                return;
            }
            var thinkParams = new PartyThinkParams(_mobileParty);
            CampaignEventDispatcher.Instance.AiHourlyTick(_mobileParty, thinkParams);
            if (thinkParams.AIBehaviorScores.Count > 0)
            {
                AIBehaviorTuple best = thinkParams.AIBehaviorScores.OrderByDescending(s => s.Item2).First().Item1;
                _mobileParty.DefaultBehavior = best.AiBehavior;
                _mobileParty.TargetSettlement = best.Party as Settlement;
                _mobileParty.TargetParty = best.Party as MobileParty;
            }
            if (_mobileParty.DefaultBehavior == AiBehavior.PatrolAroundPoint && _mobileParty.TargetSettlement != null)
            {
                GetPatrolBehavior(out _, out Vec2 patrolTargetPoint, out _, _mobileParty.TargetSettlement.GatePosition);
                _mobileParty.AiBehaviorTarget = patrolTargetPoint;
            }
        }

        public void SetMoveModeHold()
        {
            _mobileParty.DefaultBehavior = AiBehavior.Hold;
            _mobileParty.TargetSettlement = null;
        }

        public void SetMoveEscortParty(MobileParty mobileParty)
        {
            _mobileParty.DefaultBehavior = AiBehavior.EscortParty;
            _mobileParty.TargetParty = mobileParty;
        }

        /// <summary>
        /// Ignores alternativePosition, neededTriesForAlternative and rotationChangeLimitAddition,
        /// and always returns true with the point a straight distance along direction from the
        /// party. The game instead checks that the point can be reached on the campaign map, and
        /// may turn the direction or fall back to the alternative.
        /// </summary>
        private bool GetAccessibleTargetPointInDirection(out Vec2 targetPoint, Vec2 direction, float distance, Vec2 alternativePosition, int neededTriesForAlternative, float rotationChangeLimitAddition = 0f)
        {
            targetPoint = new Vec2(_mobileParty.Position2D.x + direction.x * distance, _mobileParty.Position2D.y + direction.y * distance);
            return true;
        }

        // The next patrol point: a reachable point from the party towards the patrol's centre.
        private void GetPatrolBehavior(out AiBehavior patrolBehavior, out Vec2 patrolTargetPoint, out MobileParty patrolTargetParty, Vec2 patrollingCenterPoint)
        {
            patrolBehavior = AiBehavior.PatrolAroundPoint;
            Vec2 toCenter = patrollingCenterPoint - _mobileParty.Position2D;
            float distance = toCenter.Length;
            GetAccessibleTargetPointInDirection(out patrolTargetPoint, distance > 0f ? toCenter * (1f / distance) : new Vec2(1f, 0f), distance, patrollingCenterPoint, 10);
            patrolTargetParty = null;
        }
    }
}
