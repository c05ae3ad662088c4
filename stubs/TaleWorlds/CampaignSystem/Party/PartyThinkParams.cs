// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem.Party
{
    public class PartyThinkParams
    {
        private readonly List<(AIBehaviorTuple, float)> _aiBehaviorScores = new List<(AIBehaviorTuple, float)>();

        public PartyThinkParams(MobileParty mobileParty)
        {
            MobilePartyOf = mobileParty;
        }

        public MobileParty MobilePartyOf { get; private set; }

        public IReadOnlyList<(AIBehaviorTuple, float)> AIBehaviorScores => _aiBehaviorScores;

        public void Reset(MobileParty mobileParty)
        {
            MobilePartyOf = mobileParty;
            _aiBehaviorScores.Clear();
        }

        public void AddBehaviorScore((AIBehaviorTuple, float) value)
        {
            _aiBehaviorScores.Add(value);
        }

        public void AddBehaviorScore(ref (AIBehaviorTuple, float) value)
        {
            _aiBehaviorScores.Add(value);
        }
    }
}
