using System.Collections.Generic;
using TaleWorlds.SaveSystem;

namespace ROT.Ravens
{
    /// <summary>
    /// Makes the raven manager and its ravens saveable. The base id and class ids are written into
    /// save files and must not change.
    /// </summary>
    public class RavenSaveableTypeDefiner : SaveableTypeDefiner
    {
        public RavenSaveableTypeDefiner() : base(3107481) { }

        protected override void DefineClassTypes()
        {
            AddClassDefinition(typeof(RavenManager), 1);
            AddClassDefinition(typeof(RavenManager.Raven), 2);
        }

        protected override void DefineContainerDefinitions()
        {
            ConstructContainerDefinition(typeof(List<RavenManager.Raven>));
        }
    }
}
