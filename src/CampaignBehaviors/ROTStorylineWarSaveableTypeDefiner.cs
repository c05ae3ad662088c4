using System.Collections.Generic;
using TaleWorlds.SaveSystem;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Makes storyline wars and their list saveable. The base id and class id are written into
    /// save files and must not change.
    /// </summary>
    public class ROTStorylineWarSaveableTypeDefiner : SaveableTypeDefiner
    {
        public ROTStorylineWarSaveableTypeDefiner() : base(4519273) { }

        protected override void DefineClassTypes()
        {
            AddClassDefinition(typeof(ROTStorylineWar), 1);
        }

        protected override void DefineContainerDefinitions()
        {
            ConstructContainerDefinition(typeof(List<ROTStorylineWar>));
        }
    }
}
