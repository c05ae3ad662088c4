// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.Core
{
    public abstract class SceneNotificationData
    {
        public enum RelevantContextType
        {
            Any,
            Map,
            Mission
        }

        public virtual string SceneID => string.Empty;

        public virtual TextObject TitleText => TextObject.Empty;

        public virtual TextObject AffirmativeText => GameTexts.FindText("str_ok");

        public virtual TextObject NegativeText => TextObject.Empty;

        public virtual bool IsNegativeOptionShown => false;

        public virtual RelevantContextType RelevantContext => RelevantContextType.Any;

        public virtual void OnAffirmativeAction()
        {
        }
    }
}
