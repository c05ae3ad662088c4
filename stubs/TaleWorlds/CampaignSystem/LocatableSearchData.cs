// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public struct LocatableSearchData<T>
    {
        public LocatableSearchData(List<T> found)
        {
            Found = found;
            Index = 0;
        }

        public List<T> Found { get; }

        public int Index { get; set; }
    }
}
