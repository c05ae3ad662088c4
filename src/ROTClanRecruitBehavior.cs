/*
 * Adds a recruitment conversation in which the player, as ruler of a kingdom, offers a kingdom to
 * the leader of a clan that has none. The leader accepts for free, refuses, or asks for a payment,
 * depending on their relation with the player. The opening line's condition computes the price and
 * stores it in a field. Every later line and the payment action then read that field. The dialogue
 * is rebuilt on each session launch, and nothing is saved.
 */
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.SceneInformationPopupTypes;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.Library.EventSystem;
using TaleWorlds.CampaignSystem.Encounters;
namespace ROT
{
    namespace CampaignBehaviors
    {
        public class ROTClanRecruitBehavior : CampaignBehaviorBase
        {
            public override void RegisterEvents()
            {
                // A non-serialized listener is not kept in the save, so the registration must run
                // on every load for the dialogue to exist.
                CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, new Action<CampaignGameStarter>(OnSessionLaunched));
            }
            private void OnSessionLaunched(CampaignGameStarter starter)
            {
                AddDialogues(starter);
            }
            private void AddDialogues(CampaignGameStarter starter)
            {
                AddDialoguesForClanLeaders(starter);
            }
            /// <summary>
            /// The price shared by the follow-up lines and the payment action. Only
            /// CanPlayerRecruitIntoKingdom writes it, when the opening line's condition is checked.
            /// </summary>
            private int goldNeededForRulingClanToJoin = 0;

            private bool CanPlayerRecruitIntoKingdom()
            {
                Hero hero = Hero.OneToOneConversationHero;
                // All must hold: the partner leads a clan with no kingdom, and the player's clan
                // belongs to a kingdom that the player rules.
                if (hero != null && hero.Clan != null && hero.Clan.Kingdom == null &&
                    Hero.MainHero.Clan.Kingdom != null && Hero.MainHero.Clan.Kingdom.Leader == Hero.MainHero &&
                    hero.Clan.Leader != null && hero.Clan.Leader == hero)
                {
                    // The price scales with clan tier. For example, a tier 3 clan costs 150000
                    // gold and a tier 0 clan costs nothing.
                    goldNeededForRulingClanToJoin = 50000 * hero.Clan.Tier;
                    return true;
                }
                return false;
            }
            private void AddDialoguesForClanLeaders(CampaignGameStarter starter)
            {
                // $ cost to recruit Clan leaders 
                starter.AddPlayerLine("TalkToDisplacedRulerStart", "hero_main_options",
                   "TalkToDisplacedRulerStartOutput",
                   "{=lordrecruit1}Now that your realm has fallen, mine could use your sword.",
                   new ConversationSentence.OnConditionDelegate(this.CanPlayerRecruitIntoKingdom),
                   null, 200);

                // A relation of 90 or more yields a free join, with no gold taken.
                starter.AddDialogLine("TalkToDisplacedRulerStartAccepted",
                    "TalkToDisplacedRulerStartOutput", "lord_pretalk",
                    "{=lordrecruit2}You are honorable and proved worthy, my sword is yours for the rest of my days.",
                    new ConversationSentence.OnConditionDelegate(() => 
                    Hero.OneToOneConversationHero.GetRelationWithPlayer() >= 90f), // acceptable relation to score a yes
                    () => ChangeKingdomAction.ApplyByJoinToKingdom(Hero.OneToOneConversationHero.Clan, Hero.MainHero.Clan.Kingdom, true)
                    , 100);
                // A relation of -50 or less yields a flat refusal. The clan stays out of any
                // kingdom.
                starter.AddDialogLine("TalkToDisplacedRulerStartDenied", "TalkToDisplacedRulerStartOutput",
                    "lord_pretalk",
                    "{=lordrecruit3}Serve you? be gone from my sight!",
                    new ConversationSentence.OnConditionDelegate(() => Hero.OneToOneConversationHero.GetRelationWithPlayer()  <= -50f), // relation too low
                    null, 90);
                // This line has no condition, so it answers when neither of the two lines above
                // applies, for example at relation 40.
                starter.AddDialogLine("TalkToDisplacedRulerStartMoneyNeeded",
                    "TalkToDisplacedRulerStartOutput", "TalkToDisplacedRulerMoneyNeededConfirm",
                    "{=lordrecruit4}I will join your cause, but I need many stags, perhaps a few gold dragons to settle my debts.",
                    null,null, 80);
                // The line is always listed, but it is clickable only when the player can afford
                // the price.
                starter.AddPlayerLine("TalkToDisplacedRulerMoneyNeededPay",
                   "TalkToDisplacedRulerMoneyNeededConfirm", "TalkToDisplacedRulerMoneyNeededAccepted",
                   "{=lordrecruit5}Consider it done, welcome! You will always have a place at my table.",
                   null, null, 100,
                   new ConversationSentence.OnClickableConditionDelegate(HasEnoughGoldToRecruit));
                // This option and the one below have opposite gold checks, so exactly one of them
                // is offered alongside the pay line.
                starter.AddPlayerLine("TalkToDisplacedRulerMoneyNeededRefuse",
                    "TalkToDisplacedRulerMoneyNeededConfirm", "TalkToDisplacedRulerMoneyNeededNotMet",
                    "{=lordrecruit6}That's a steep price, for a man with no home.",
                    new ConversationSentence.OnConditionDelegate(() => Hero.MainHero.Gold >= goldNeededForRulingClanToJoin), null, 90);

                starter.AddPlayerLine("TalkToDisplacedRulerMoneyNeededNotEnough",
                    "TalkToDisplacedRulerMoneyNeededConfirm", "TalkToDisplacedRulerMoneyNeededNotMet",
                    "{=lordrecruit7}The war has taken a toll on my coffers, I will return once I cash in the spoils.",
                    new ConversationSentence.OnConditionDelegate(() => Hero.MainHero.Gold < goldNeededForRulingClanToJoin), null, 80);
                // must be clicked to  add hero to clan and remove gold cost
                starter.AddDialogLine("TalkToDisplacedRulerEndMoneyNeededAccepted", "TalkToDisplacedRulerMoneyNeededAccepted",
                    "lord_pretalk",
                    "{=lordrecruit8}Excellent! I will serve you from this day to the end of my days.",
                    null,
                    Conversation_DisplacedRulerJoinsPlayerKingdom, 100);
                starter.AddDialogLine("TalkToDisplacedRulerEndMoneyNeededNotMet",
                    "TalkToDisplacedRulerMoneyNeededNotMet", "lord_pretalk",
                    "{=lordrecruit9}Even dispaced nobles require meat and mead, perhaps we cross paths again ...", null, null);
                // When the pay line is greyed out, the explanation shows the price. For tier 2 it
                // reads "100000 gold needed".
                bool HasEnoughGoldToRecruit(out TextObject explain)
                {
                    explain = new TextObject(goldNeededForRulingClanToJoin.ToString() + " gold needed");
                    return Hero.MainHero.Gold >= goldNeededForRulingClanToJoin;
                }
            }
            /// <summary>
            /// This runs after the payment line is chosen. The gold moves from the player to the
            /// clan leader first, and then the clan joins the player's kingdom.
            /// </summary>
            private void Conversation_DisplacedRulerJoinsPlayerKingdom()
            {
                GiveGoldAction.ApplyBetweenCharacters(Hero.MainHero, Hero.OneToOneConversationHero, goldNeededForRulingClanToJoin, false);
                ChangeKingdomAction.ApplyByJoinToKingdom(Hero.OneToOneConversationHero.Clan, Hero.MainHero.Clan.Kingdom, true);
            }
            
            /// <summary>
            /// Nothing is stored. The price field is recomputed each time the opening line's
            /// condition is checked.
            /// </summary>
            public override void SyncData(IDataStore dataStore)
            {
            }
        }
    }
}
