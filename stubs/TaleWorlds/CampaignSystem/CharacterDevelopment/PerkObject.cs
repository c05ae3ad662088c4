// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.CharacterDevelopment
{
    public class PerkObject : MBObjectBase
    {
        public PerkObject(string stringId, float primaryBonus = 0f)
            : base(stringId)
        {
            PrimaryBonus = primaryBonus;
            Name = new TextObject(stringId);
        }

        public TextObject Name { get; }

        public float PrimaryBonus { get; }
    }
}
