using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace ROT.Dragon
{
    /// <summary>
    /// Scene notification for a player who rides a dragon, dragonfly or wolf and executes a
    /// prisoner: the victim is burned in the mount's execution scene instead of the stock one.
    /// Confirming raises OnAffirmativeEvent, which the scene's DragonFireCutscene entities use to
    /// start their fire, and then runs the execution itself.
    /// </summary>
    public class CustomHeroExecution : SceneNotificationData
    {
        public static event Action OnAffirmativeEvent;

        private readonly Hero _executer;
        private readonly Hero _victim;
        private readonly Action _onAffirmativeAction;
        private readonly RelevantContextType _relevantContext;

        private CustomHeroExecution(Hero executer, Hero victim, Action onAffirmativeAction, RelevantContextType relevantContext)
        {
            _executer = executer;
            _victim = victim;
            _onAffirmativeAction = onAffirmativeAction;
            _relevantContext = relevantContext;
        }

        public override string SceneID => "scn_cutscene_execution_dragon";

        public override TextObject TitleText => new TextObject("{=ROTk8Xw2Fq5Ld}{EXECUTER} gives {VICTIM} to the fire.")
            .SetTextVariable("EXECUTER", _executer.Name)
            .SetTextVariable("VICTIM", _victim.Name);

        public override TextObject AffirmativeText => new TextObject("{=ROTv7Rn4Hd9Tk}Dracarys");

        public override TextObject NegativeText => new TextObject("{=ROTs2Jm6Wc1Pe}Spare");

        /// <summary>
        /// The player may still step back; only the affirmative choice executes.
        /// </summary>
        public override bool IsNegativeOptionShown => true;

        public override RelevantContextType RelevantContext => _relevantContext;

        public override void OnAffirmativeAction()
        {
            OnAffirmativeEvent?.Invoke();
            _onAffirmativeAction?.Invoke();
        }

        public static CustomHeroExecution CreateForPlayerExecutingHero(Hero dyingHero, Action onAffirmativeAction, RelevantContextType relevantContextType = RelevantContextType.Any)
        {
            return new CustomHeroExecution(Hero.MainHero, dyingHero, onAffirmativeAction, relevantContextType);
        }
    }
}
