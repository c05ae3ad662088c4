// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public static class SceneInformationPopupTypes
    {
        public class HeroExecutionSceneNotificationData : SceneNotificationData
        {
            private readonly Action _onAffirmativeAction;

            private HeroExecutionSceneNotificationData(Hero executingHero, Hero dyingHero, Action onAffirmativeAction)
            {
                ExecutingHero = executingHero;
                DyingHero = dyingHero;
                _onAffirmativeAction = onAffirmativeAction;
            }

            public Hero ExecutingHero { get; }

            public Hero DyingHero { get; }

            public override TextObject TitleText => new TextObject("{=!}{EXECUTER} executes {VICTIM}.").SetTextVariable("EXECUTER", ExecutingHero?.Name ?? TextObject.Empty).SetTextVariable("VICTIM", DyingHero?.Name ?? TextObject.Empty);

            public override void OnAffirmativeAction()
            {
                _onAffirmativeAction?.Invoke();
            }

            public static HeroExecutionSceneNotificationData CreateForPlayerExecutingHero(Hero dyingHero, Action onAffirmativeAction, RelevantContextType relevantContextType = RelevantContextType.Any)
            {
                // relevantContextType is dropped in this stub, whereas the game's notification
                // keeps it as its relevant context.
                return new HeroExecutionSceneNotificationData(Hero.MainHero, dyingHero, onAffirmativeAction);
            }
        }
    }
}
