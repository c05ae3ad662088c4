// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.Library
{
    public abstract class InformationData
    {
        protected InformationData(TextObject description)
        {
            DescriptionText = description;
        }

        public TextObject DescriptionText { get; }
    }
}
