// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class SkillEffect
    {
        public enum PerkRole
        {
            None,
            PartyLeader,
            Surgeon,
            Engineer,
            Scout,
            Quartermaster
        }
    }
}
