/*
 * Replaces the text of selected built-in conversation sentences with lines written for a fixed set
 * of lords from ROTLords. A Harmony postfix on the getter of ConversationSentence.Text reads the
 * sentence Id and picks one of five helper methods by that Id. It passes the getter's own result
 * by reference, along with the hero in the current one-on-one conversation. Each helper compares
 * that hero against ROTLords properties and, on a match, overwrites the result with a new
 * TextObject; with no match, the text the game built is returned as it was. Nothing is cached
 * between calls, so each read of a sentence's text makes the choice again.
 */
using HarmonyLib;
using ROT.HarmonyPatches;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.HarmonyPatches.Core
{
    /// <summary>
    /// The class-level attribute with no arguments marks the class for Harmony's attribute scan.
    /// The target method and patch kind come from the attributes on OverrideDialogue. The five
    /// line-choosing methods have no patch attributes and are ordinary static helpers called from
    /// it.
    /// </summary>
    [HarmonyPatch]
    static class CustomVoiceLines
    {
        /// <summary>
        /// Chooses a lord's greeting for the four first-meeting sentence ids. The ref parameter
        /// arrives holding the game's text, and each block replaces it only when the hero matches,
        /// so an unlisted hero keeps the original. The blocks are separate ifs, not an else-if
        /// chain, so every comparison runs on each call. If two ROTLords properties ever referred
        /// to the same hero, the later block's text would be the one left in line. Eighteen lords
        /// are covered here.
        /// </summary>
        private static void IntroLines(ref TextObject line, Hero hero)

        {



            // Robb is the only lord in any of the five methods whose line depends on world state.
            // His position is read at the moment the text is requested, not when the conversation
            // starts.
            if (hero == ROTLords.RobbStark)
            {
                // GetPosition is reduced to its 2D form with AsVec2 and tested with IsNorthOfPoint
                // against Moat Cailin's Position2D. For example, if Robb is somewhere the test
                // reports as north of that settlement, the player hears the King in the North
                // greeting. If he is anywhere the test reports as not north, the vengeance line is
                // used instead.
                if (ROTLords.RobbStark.GetPosition().AsVec2.IsNorthOfPoint(ROTSettlements.MoatCailin.Position2D))
                {
                    // The part in {= } braces is the Bannerlord localization key for this
                    // TextObject, and the English after it is the fallback shown when no
                    // translation for that key is loaded. Changing a key detaches the line from
                    // any translation entry written for the old key.
                    line = new TextObject("{=ROTixFychgd}Hail traveller! I am Robb Stark, the King in the North. What brings you to these lands?");
                }
                else
                {
                    // Only this else branch needs the ROTSettlements lookup to have succeeded. The
                    // hero comparison above decides whether either branch runs at all.
                    line = new TextObject("{=ROTDQvppNYY}There will never be peace until I avenge my father! Tywin's armies will fall one by one. I will have Joffrey's head on a pyke!");
                }
            }

            if (hero == ROTLords.TormundGiantsbane)
            {
                // Apart from Robb's and Cersei's, the keys follow a name-plus-digit pattern where
                // the digit marks the category. It is 1 in this method, 2 for threats, 3 for the
                // confirmation set, 4 for the talk_common_to_lord_free set and 5 for repeat
                // meetings. Keeping that pattern lets a lord's lines be found across all five
                // methods.
                line = new TextObject("{=tormund1}They call me Tormund Giantsbane. Want to know why? When I was ten, I killed a giant. Then, I climbed into bed with his wife. When she woke up, she thought I was her baby and suckled me at her teat for three months. That’s how I got so strong, giant’s milk.");
            }

            if (hero == ROTLords.JoffreyBaratheon)
            {
                line = new TextObject("{=joffrey1}Ah, a subject who doesn’t know their place. I am Joffrey, King of the Seven Kingdoms. You will bow, or you will bleed, it makes no difference to the King.");
            }

            if (hero == ROTLords.CerseiLannister)
            {
                // Cersei's keys carry a ROT prefix that the other name-based keys lack, so
                // translation entries must use the key exactly as written here, prefix included.
                line = new TextObject("{=ROTcersei1}When you play the game of thrones, you win or you die.");
            }

            if (hero == ROTLords.JonSnow)
            {
                line = new TextObject("{=jon1}I’m Jon Snow, sworn brother of the Night’s Watch. My duty is to the Wall and the realms of men. If you’ve come to cause trouble, you’ll find we don’t take kindly to it.");
            }

            if (hero == ROTLords.DaenerysTargaryen)
            {
                line = new TextObject("{=dany1}I am Daenerys Stormborn of House Targaryen, the Unburnt, Mother of Dragons, Breaker of Chains, and rightful Queen of the Seven Kingdoms. If you’ve come to bend the knee, speak. If not, do so carefully, my dragons do not forgive insults.");
            }

            if (hero == ROTLords.TywinLannister)
            {
                line = new TextObject("{=tywin1}Ah, a new face. You stand before Tywin Lannister, Lord of Casterly Rock, Warden of the West. Surely you will have heard of me. What business do you have with me, stranger? Speak, a Lannister has little patience for riddles or fools.");
            }

            if (hero == ROTLords.StannisBaratheon)
            {
                line = new TextObject("{=stannis1}I am Stannis Baratheon, the One True King of the Seven Kingdoms. The Iron Throne is mine, all those that deny that are my foes. Speak quickly, my patience for nonsense is as thin as the night before battle.");
            }

            if (hero == ROTLords.JorahMormont)
            {
                line = new TextObject("{=jorah1}Jorah Mormont, once of Bear Island. Now, I serve House Targaryen. Speak your purpose, and let’s see if it aligns with the Queen’s will.");
            }

            if (hero == ROTLords.EdmureTully)
            {
                line = new TextObject("{=edmure1}I am Edmure Tully, Lord of Riverrun and defender of the Riverlands. You stand in the lands of House Tully. Speak your purpose.");
            }


            // The blocks are not kept in a shared order across the five methods. Because each is
            // an independent comparison, reordering them has no effect on which line is chosen.
            if (hero == ROTLords.RenlyBaratheon)
            {
                line = new TextObject("{=renly1}Ah, welcome! I am Renly Baratheon, King of the Seven Kingdoms and, might I say, a far more reasonable ruler than my brothers. Tell me, do you come as a friend or a rival? Either way, I’m sure we can sort it out like civilized people, preferably over a feast.");
            }

            if (hero == ROTLords.AlliserThorne)
            {
                line = new TextObject("{=alliser1}I am Ser Alliser Thorne, sworn brother of the Night’s Watch and Master-at-Arms of Castle Black. If you’re here to waste my time, turn around. The Wall doesn’t guard itself.");
            }

            if (hero == ROTLords.GregorClegane)
            {
                line = new TextObject("{=gregor1}I am Gregor Clegane, the Mountain. Speak quickly, or I’ll have you crushed underfoot.");
            }

            if (hero == ROTLords.SansaStark)
            {
                line = new TextObject("{=sansa1}I am Sansa Stark of Winterfell, daughter of Eddard and Catelyn Stark. What business do you have with a lady of the North?");
            }

            if (hero == ROTLords.YaraGreyjoy)
            {
                line = new TextObject("{=yara1}I’m Yara Greyjoy of the Iron Islands. If you’re here to waste my time, turn back. I’ve got ships to command and battles to win.");
            }

            if (hero == ROTLords.MargaeryTyrell)
            {
                line = new TextObject("{=margaery1}I am Margaery Tyrell, of House Tyrell. We are the gardeners of the realm, nurturing beauty and strength alike. Tell me, what brings you here?");
            }

            if (hero == ROTLords.MaceTyrell)
            {
                line = new TextObject("{=mace1}I am Mace Tyrell, Lord of Highgarden, Defender of the Reach, and Warden of the South. You stand before one of the most powerful houses in Westeros. A great honor, wouldn’t you say?");
            }

            // This is the last block in this method. A lord gets custom text in a category only if
            // a block for them exists in that category's method. Any category without one falls
            // back to the game's own sentence text.
            if (hero == ROTLords.BarristanSelmy)
            {
                line = new TextObject("{=barristan1}I am Ser Barristan Selmy, sworn sword of House Targaryen and protector of the Queen. Speak your purpose, and tread carefully, you stand before a loyal servant of the rightful ruler.");
            }
        }


        /// <summary>
        /// Supplies the lord's reply for the ids player_threatens_enemy_lord and lord_attack, so
        /// the same reply is shown for both. It follows the same pattern as IntroLines: the same
        /// eighteen lords, independent ifs, and the incoming text kept for any other hero.
        /// </summary>
        private static void PlayerThreatLines(ref TextObject line, Hero hero)
        {

            // Unlike the introduction, Robb's reply here is fixed and does not check his position.
            if (hero == ROTLords.RobbStark)
            {
                line = new TextObject("{=ROTRVy3hWCY}You dare to defy the King in the North? Know that such actions carry dire consequences.");
            }

            if (hero == ROTLords.TormundGiantsbane)
            {
                line = new TextObject("{=tormund2}Ha! You think I’m scared of war? I’ve killed a giant and bedded a she-bear. War is a walk in the woods for me.");
            }

            if (hero == ROTLords.JoffreyBaratheon)
            {
                line = new TextObject("{=joffrey2}War? You are talking to the King. If you think you can challenge the Iron Throne, you’re an even bigger fool than that traitor, Eddark Stark. ");
            }

            if (hero == ROTLords.CerseiLannister)
            {
                line = new TextObject("{=ROTcersei2}Perhaps I'm dangerous too.");
            }

            if (hero == ROTLords.JonSnow)
            {
                line = new TextObject("{=jon2}War? The Night’s Watch doesn’t involve itself in the quarrels of lords and kings. But cross the Wall or threaten our mission, and you’ll regret it.");
            }

            if (hero == ROTLords.DaenerysTargaryen)
            {
                line = new TextObject("{=dany2}You would challenge me, Daenerys Targaryen? I was born to rule the Seven Kingdoms, forged by fire and blood. My enemies have tried before, they all burned. Perhaps you wish to join them.");
            }

            // Each TextObject is built fresh on every call. No instance is stored and shared
            // between reads of the sentence.
            if (hero == ROTLords.TywinLannister)
            {
                line = new TextObject("{=tywin2}Does someone like you even comprehend the cost of war? It is not fought with swords alone, but with gold, discipline, and the resolve to wield both. These are the strengths of House Lannister. A lion does not concern himself with the opinions of sheep.");
            }
            if (hero == ROTLords.StannisBaratheon)
            {
                line = new TextObject("{=stannis2}You think to challenge me? Fury burns within me, and my enemies have made my kingdom bleed. I will not forget that, I will not forgive them. If you intend to stand in my way know this: we march to victory or we march to defeat. But we go forward, only forward.");
            }

            if (hero == ROTLords.JorahMormont)
            {
                line = new TextObject("{=jorah2}You’d wage war against the Mother of Dragons? Foolish. Fire and blood will be your answer, should you choose that path.");
            }

            if (hero == ROTLords.EdmureTully)
            {
                line = new TextObject("{=edmure2}War? The Riverlands have already seen too much bloodshed. But if you force my hand, we will fight to protect what is ours.");
            }

            if (hero == ROTLords.RenlyBaratheon)
            {
                line = new TextObject("{=renly2}War? You’d be wise to reconsider. My banners are strong, and the people love me. Unlike my brothers, I fight for a kingdom worth living in. Do you really want to stand against that? It would be a shame to ruin such a lovely day with needless bloodshed.");
            }

            if (hero == ROTLords.AlliserThorne)
            {
                line = new TextObject("{=alliser2}War? The Night’s Watch takes no part in your petty squabbles. But if you’re foolish enough to bring war to the Wall, you’ll find us more than ready.");
            }

            // Each comparison here is by ==, made directly against the hero read from
            // Hero.OneToOneConversationHero in OverrideDialogue. No name or string id of the hero
            // is looked up.
            if (hero == ROTLords.GregorClegane)
            {
                line = new TextObject("{=gregor2}War? I care not for your politics or your reasons. I am a weapon. And if you choose to make an enemy of me, you will feel the weight of my fury.");
            }

            if (hero == ROTLords.SansaStark)
            {
                line = new TextObject("{=sansa2}War is a cruel thing. Too many lives are lost for the pride of men. But if you threaten my family, I will not stand idly by.");
            }

            if (hero == ROTLords.YaraGreyjoy)
            {
                line = new TextObject("{=yara2}War? The Ironborn were born for war. If you want a fight, you’ll get one. Just don’t expect mercy, it’s not in our nature.");
            }

            if (hero == ROTLords.MargaeryTyrell)
            {
                line = new TextObject("{=margaery2}War is a tragedy, but sometimes necessary. If it comes to that, know that the Reach will defend itself with cunning and grace. Are you sure this is the path you wish to take?");
            }

            if (hero == ROTLords.MaceTyrell)
            {
                line = new TextObject("{=mace2}Are you mad? The Reach is the most powerful of the Seven Kingdoms. The Tyrells have always been allies to the crown, and you should consider that carefully before making a decision. If war is your choice, it will cost you dearly.");
            }

            // This is the last threat block. A hero matched by none of the comparisons above
            // leaves line exactly as the getter produced it.
            if (hero == ROTLords.BarristanSelmy)
            {
                line = new TextObject("{=barristan2}You would dare suggest war against Queen Daenerys? Think carefully before you act, for it may be your last mistake.");
            }
        }


        /// <summary>
        /// Supplies the follow-up line when the sentence id is player_turns_down_surrender, the
        /// only id routed here. It covers the same eighteen lords as the threat set, so any lord
        /// with a custom threat reply also has a custom line for this sentence.
        /// </summary>
        private static void PlayerThreatConfirmLines(ref TextObject line, Hero hero)
        {

            if (hero == ROTLords.RobbStark)

            {
                // The braces after the if are split from it by a blank line. The block still
                // belongs to the if, because C# ignores the whitespace between them.
                line = new TextObject("{=ROT5EOdQS1h}Very well. If it is war you seek, then war you shall have.");
            }

            if (hero == ROTLords.TormundGiantsbane)
            {
                line = new TextObject("{=tormund3}Well, the Free Folk have been fighting since the dawn of time. War’s what we live for. And when it’s all over, you’ll know the Free Folk are the ones left standing.");
            }

            if (hero == ROTLords.JoffreyBaratheon)
            {
                line = new TextObject("{=joffrey3}You fool! The Iron Throne will show no mercy. Dog! Ready my men and slay anyone who dares defy the King. Let them know the price of defying King Joffrey!");
            }

            if (hero == ROTLords.CerseiLannister)
            {
                line = new TextObject("{=ROTcersei3}Sieze this traitor!");
            }

            if (hero == ROTLords.JonSnow)
            {
                line = new TextObject("{=jon3}So, you mean to make enemies of the Watch? You’ll find us better prepared than you imagine. We may be few, but we are not weak.");
            }

            if (hero == ROTLords.DaenerysTargaryen)
            {
                line = new TextObject("{=dany3}You choose war? Then so be it. My armies are vast, my dragons are fire made flesh, and I will reclaim what is mine. I do not fight for glory or gold, I fight to break the wheel that crushes the people. You will find no mercy when you face me.");
            }

            if (hero == ROTLords.TywinLannister)
            {
                line = new TextObject("{=tywin3}So, the die is cast. War it is. Know this, A Lannister does not fight battles he cannot win. You will see my banners on the field, my arrows will rain, and when the dust settles, the Lion will roar over its enemies once more.");
            }

            // Line selection does not look at war state, relations or faction here. Only the
            // hero's identity decides which text replaces the game's.
            if (hero == ROTLords.StannisBaratheon)
            {
                line = new TextObject("{=stannis3}So it has come to this. Hard truths cut both ways, and the truth is this: I will see my enemies burn, or I will die with my sword in hand. The Iron Throne is mine, and no pretender will take it from me.");
            }

            if (hero == ROTLords.JorahMormont)
            {
                line = new TextObject("{=jorah3}If it’s war you want, it’s war you’ll get. The dragons will fly, and the world will burn before the Targaryens fall.");
            }

            if (hero == ROTLords.EdmureTully)
            {
                line = new TextObject("{=edmure3}So, you’ve chosen to bring war to the Riverlands. House Tully will not fall easily. The rivers will run red with the blood of invaders.");
            }

            if (hero == ROTLords.RenlyBaratheon)
            {
                line = new TextObject("{=renly3}So, it’s war, then? Very well. My knights are the finest in Westeros, and my bannermen loyal to the end. You’ll find that I’m not as soft as some would think. You’ve chosen your side, and now you’ll face the consequences.");
            }

            if (hero == ROTLords.AlliserThorne)
            {
                line = new TextObject("{=alliser3}You dare to challenge the Night’s Watch? Very well, but know this, the Wall has stood for thousands of years, and you’ll find it’s no easy foe to topple.");
            }

            if (hero == ROTLords.GregorClegane)
            {
                line = new TextObject("{=gregor3}War is what I do best. Your men will fall before me like wheat before the scythe. No mercy, no retreat.");
            }

            if (hero == ROTLords.SansaStark)
            {
                line = new TextObject("{=sansa3}If you bring war to the Starks, you will find the North united against you. Winterfell has endured for generations, and we will endure you as well.");
            }

            if (hero == ROTLords.YaraGreyjoy)
            {
                line = new TextObject("{=yara3}So, war it is. My reavers will strike fast and hard, leaving nothing behind but salt and fire. Prepare yourself…you’ll find no safe harbor here.");
            }

            if (hero == ROTLords.MargaeryTyrell)
            {
                line = new TextObject("{=margaery3}So, war it is. The Reach has endured countless trials, and we will endure this one. May the Seven guide your choices, for you’ll need their mercy.");
            }

            if (hero == ROTLords.MaceTyrell)
            {
                line = new TextObject("{=mace3}The Reach is no stranger to war. The rose may be gentle, but its thorns can sting. The Tyrells are strong and we will defend our interests at all costs. Soon, you will see the full strength of Highgarden on the field.");
            }

            // This is the last confirmation block. As elsewhere, no match means no change to line.
            if (hero == ROTLords.BarristanSelmy)
            {
                line = new TextObject("{=barristan3}Then you leave us no choice. I have served kings and queens my entire life, and I will not falter now. You will taste defeat at the hands of the Dragon Queen.");
            }

        }

        /// <summary>
        /// Called only for the sentence id talk_common_to_lord_free. It covers the same eighteen
        /// lords as the threat and confirmation sets. Here Cersei's block comes before Joffrey's,
        /// which changes nothing because each block tests a different property independently.
        /// </summary>
        private static void OnHeroCapturedLines(ref TextObject line, Hero hero)
        {
            if (hero == ROTLords.RobbStark)
            {
                line = new TextObject("{=ROTtZbRW25E}You may have captured me in battle, but the North will never yield to tyrrany.");
            }

            if (hero == ROTLords.TormundGiantsbane)
            {
                line = new TextObject("{=tormund4}Don’t make me laugh. A she-bear tried to eat me once, and I turned her into a lover. When I get out of this, I’ll show you what happens when you try to cage the Wildlings.");
            }

            if (hero == ROTLords.CerseiLannister)
            {
                line = new TextObject("{=ROTcersei4}I am Cersei Lannister and I will not go quietly!");
            }

            if (hero == ROTLords.JoffreyBaratheon)
            {
                line = new TextObject("{=joffrey4}This is treason! You’ll hang for this, all of you! My men will come, and when they do, I’ll have your heads on spikes. I am your king. Where is my grandfather?!");
            }

            if (hero == ROTLords.JonSnow)
            {
                line = new TextObject("{=jon4}Do what you will with me, but I’ve sworn an oath. The Wall and the Night’s Watch will endure long after you’ve faded into memory.");
            }

            // The blank line inside this block does not affect it. The single assignment below is
            // all the Daenerys case does.
            if (hero == ROTLords.DaenerysTargaryen)
            {

                line = new TextObject("{=dany4}Dracarys! You think a Targaryen can be caged? You may hold me, but my dragons are free, and they will come for me. Fire and blood will rain down upon you, and you will know the wrath of House Targaryen.");
            }

            if (hero == ROTLords.TywinLannister)
            {
                line = new TextObject("{=tywin4}Captured? You misunderstand. This is a delay, not a defeat. Do you imagine for a moment that this changes anything? My bannermen will rally to free me, as they always do. Kings and rebels have tried to break me before, only to learn one simple truth: lions do not yield.");
            }

            if (hero == ROTLords.StannisBaratheon)
            {
                line = new TextObject("{=stannis4}Captured? So be it. My duty remains, and I will see it done. Even in chains, I am Stannis Baratheon. Go on, do your duty, but do not think this ends here.");
            }

            if (hero == ROTLords.JorahMormont)
            {
                line = new TextObject("{=jorah4}Do what you will, I’ve endured worse. But know thi… my loyalty remains unbroken, and the Queen will not forget my capture.");
            }

            if (hero == ROTLords.EdmureTully)
            {
                line = new TextObject("{=edmure4}You’ve taken me prisoner, but don’t think this will break House Tully. Riverrun stands strong, and my people will not abandon me.");
            }

            if (hero == ROTLords.RenlyBaratheon)
            {
                line = new TextObject("{=renly4}Well, this is inconvenient. But don’t mistake it for a victory. My cause is just, and my supporters will not rest until I’m free. You may have me in chains, but you’ll never break my claim, or my spirit.");
            }

            if (hero == ROTLords.AlliserThorne)
            {
                line = new TextObject("{=alliser4}Captured? Hah. You’ll find me as unyielding as the Wall itself. Do what you will, but you won’t break me…or the Night’s Watch.");
            }

            if (hero == ROTLords.GregorClegane)
            {
                line = new TextObject("{=gregor4}Captured, am I? You’re a fool if you think you’ve won. I’ll break every chain, every man who holds me, and when I’m free, I’ll make you regret it.");
            }

            if (hero == ROTLords.SansaStark)
            {
                line = new TextObject("{=sansa4}You think this is a victory? Holding me will not bring you the loyalty of the North. You may wear the crown for a time, but winter always comes.");
            }

            if (hero == ROTLords.YaraGreyjoy)
            {
                line = new TextObject("{=yara4}Go on, celebrate your little victory. But you’ve captured a Greyjoy, and that will cost you dearly. The sea remembers, and so do I.");
            }

            if (hero == ROTLords.MargaeryTyrell)
            {
                line = new TextObject("{=margaery4}Captured? I trust you’ll treat me as a guest rather than a prisoner. But know this, House Tyrell has long roots, and they will not be severed so easily.");
            }

            if (hero == ROTLords.MaceTyrell)
            {
                line = new TextObject("{=mace4}Captured? Hah! This will not last. The Reach has deep pockets and strong allies. You’ll regret underestimating House Tyrell, I assure you.");
            }

            // This is the last block in this method. Heroes outside the eighteen listed keep the
            // game's text for this sentence.
            if (hero == ROTLords.BarristanSelmy)
            {
                line = new TextObject("{=barristan4}So, this is how it ends. But know this, you have not defeated me. I have served honorably, and my Queen will not let this injustice go unpunished.");
            }
        }


        /// <summary>
        /// Chooses the repeat-meeting line for the seven ids listed last in OverrideDialogue.
        /// Sixteen lords are covered; Cersei Lannister and Sansa Stark have no block here. For
        /// those two, these sentences keep the game's own text even though they have custom lines
        /// in the other four categories.
        /// </summary>
        private static void AfterMetLines(ref TextObject line, Hero hero)
        {

            if (hero == ROTLords.StannisBaratheon)
            {
                line = new TextObject("{=stannis5}You return? Good, Speak plainly, your duty is not to delay me. The Iron Throne is mine, and I will not rest until it is reclaimed.");
            }

            if (hero == ROTLords.MaceTyrell)
            {
                line = new TextObject("{=mace5}Ah, I see you’ve returned. I do hope it’s for something important. The Reach is vast and busy, and I don’t have time to waste on trivial matters. Speak quickly, and make it worth my time.");
            }

            if (hero == ROTLords.BarristanSelmy)
            {
                // Barristan and Jorah share the same English text but have separate keys. That
                // lets a translation word the two lines differently.
                line = new TextObject("{=barristan5}We meet again.");
            }

            if (hero == ROTLords.JorahMormont)
            {
                line = new TextObject("{=jorah5}We meet again.");
            }

            if (hero == ROTLords.JoffreyBaratheon)
            {
                line = new TextObject("{=joffrey5}Back again? You must think your presence here is worth my attention. Be quick about it, before I grow bored and have you thrown to the dogs, peasant.");
            }

            if (hero == ROTLords.EdmureTully)
            {
                line = new TextObject("{=edmure5}You’re back.");
            }

            if (hero == ROTLords.TywinLannister)
            {
                line = new TextObject("{=tywin5}You return.");
            }

            // The text You again? is also used for Gregor and Robb, each under its own key. The
            // three stay separate for translation even though the English matches.
            if (hero == ROTLords.JonSnow)
            {
                line = new TextObject("{=jon5}You again?");
            }

            if (hero == ROTLords.RenlyBaratheon)
            {
                line = new TextObject("{=renly5}Ah, you return!");
            }

            if (hero == ROTLords.AlliserThorne)
            {
                line = new TextObject("{=alliser5}Back again, are you? Let’s hope you’ve brought more than idle talk this time. The Watch has no patience for fools.");
            }

            if (hero == ROTLords.GregorClegane)
            {
                line = new TextObject("{=gregor5}You again?");
            }

            // As elsewhere, the braces are separated from the if by a blank line and still form
            // its body.
            if (hero == ROTLords.DaenerysTargaryen)

            {
                line = new TextObject("{=dany5}It is always nice to see a familiar face. Tell me, are you here to bend the knee?");
            }

            if (hero == ROTLords.RobbStark)
            {
                line = new TextObject("{=robb5}You again?");
            }

            if (hero == ROTLords.YaraGreyjoy)
            {
                line = new TextObject("{=yara5}You again? Either you’ve got a death wish, or you don’t know when to quit. Which is it this time?");
            }

            if (hero == ROTLords.MargaeryTyrell)
            {
                line = new TextObject("{=margaery5}Ah, we meet again.");
            }

            // This is the last block in this method. Because lord_ask through lord_ask4 and the
            // start ids all route here, a listed lord repeats this one line whichever of those
            // sentences is shown.
            if (hero == ROTLords.TormundGiantsbane)
            {
                line = new TextObject("{=tormund5}Back again, eh?");
            }
        }

        /// <summary>
        /// A postfix runs after the original Text getter of each ConversationSentence instance, so
        /// __result already holds the text the game built. Assigning to it through ref replaces
        /// what the caller receives. MethodType.Getter aims the patch at the property's get
        /// accessor rather than at a method named Text. __instance is the sentence whose text is
        /// being read.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(ConversationSentence), "Text", MethodType.Getter)]
        private static void OverrideDialogue(ConversationSentence __instance, ref TextObject __result)
        {
            // The hero is read once per call, so every helper called below receives the same
            // value. Because this runs on each getter call, the hero is whoever
            // Hero.OneToOneConversationHero refers to at that moment.
            Hero conversationHero = Hero.OneToOneConversationHero;

            // The switch on the sentence Id keeps the work small, since the getter runs for every
            // sentence whose text is read. Any id not listed matches no case, so __result leaves
            // the postfix unchanged. Each id maps to exactly one helper, so a sentence never gets
            // text from two categories.
            switch (__instance.Id)
            {
                // Example: reading the text of talk_common_to_lord_free while the conversation
                // hero is Tywin Lannister gives the tywin4 line. With a hero not found in
                // ROTLords, the game's original text comes through.
                case "talk_common_to_lord_free":
                    OnHeroCapturedLines(ref __result, conversationHero);
                    break;
                // These four ids fall through to one call, so the same introduction is shown
                // whichever of them is read. For Robb, his position is checked again on each read.
                case "start_attacking_unmet":
                case "start_wanderer_unmet":
                case "unmet_in_main_mobile_party":
                case "start_lord_unmet":
                    IntroLines(ref __result, conversationHero);
                    break;
                // Both ids share the threat set. A lord covered there gives the same reply to
                // either sentence.
                case "player_threatens_enemy_lord":
                case "lord_attack":
                    PlayerThreatLines(ref __result, conversationHero);
                    break;
                // This is the only id routed to PlayerThreatConfirmLines. Adding another id to
                // this case would give it the same eighteen lines.
                case "player_turns_down_surrender":
                    PlayerThreatConfirmLines(ref __result, conversationHero);
                    break;
                  // Seven ids share the repeat-meeting set. The extra indentation on this case
                  // label has no effect on the switch.
                  case "start_attacking_met":
                case "start_default":
                case "lord_ask":
                case "lord_ask2":
                case "lord_ask3":
                case "lord_ask4":
                case "start_default_under_24_hours":
                    // AfterMetLines covers sixteen lords, not eighteen. For these seven ids,
                    // Cersei and Sansa keep the game's text while every other listed lord is
                    // replaced.
                    AfterMetLines(ref __result, conversationHero);
                    break;

            }
        }
    }
}
