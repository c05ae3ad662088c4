// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public static class FormationClassExtensions
    {
        public static FormationClass FallbackClass(this FormationClass formationClass)
        {
            return formationClass;
        }

        public static string GetName(this FormationClass formationClass)
        {
            return formationClass.ToString();
        }
    }
}
