using System.Collections.Generic;
using TaleWorlds.SaveSystem;
namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Defines the saveable container type for the hero race map.
    /// </summary>
    public class HeroRaceMapSaveableTypeDefiner : SaveableTypeDefiner
    {
        /// <summary>
        /// The save system identifies this definer's saved types by offsets from this base id, so
        /// changing it breaks loading of existing saves.
        /// </summary>
        public HeroRaceMapSaveableTypeDefiner() : base(576011) { }

        protected override void DefineContainerDefinitions()
        {
            // Registers Dictionary<string, int> so that fields of this type can be written to and
            // read from saves.
            base.ConstructContainerDefinition(typeof(Dictionary<string, int>));
        }
    }
}
