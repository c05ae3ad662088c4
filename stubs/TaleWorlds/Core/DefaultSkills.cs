// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public static class DefaultSkills
    {
        public static SkillObject OneHanded => Get("OneHanded");

        public static SkillObject TwoHanded => Get("TwoHanded");

        public static SkillObject Polearm => Get("Polearm");

        public static SkillObject Riding => Get("Riding");

        public static SkillObject Athletics => Get("Athletics");

        public static SkillObject Scouting => Get("Scouting");

        public static SkillObject Medicine => Get("Medicine");

        public static SkillObject Engineering => Get("Engineering");

        public static SkillObject Steward => Get("Steward");

        // Skills are shared objects of the running game's object manager, so XML references resolve to them.
        private static SkillObject Get(string stringId)
        {
            MBObjectManager objectManager = MBObjectManager.Instance;
            return objectManager.GetObject<SkillObject>(stringId) ?? objectManager.RegisterPresumedObject(new SkillObject(stringId));
        }
    }
}
