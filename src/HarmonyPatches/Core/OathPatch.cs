/*
 * Makes the fealty oath and the liege's reply to a new vassal depend on the culture of the hero in
 * the current one-to-one conversation. Each Harmony prefix reads that hero's culture id and picks
 * text from switch expressions keyed on it. It stores the text in global variables through
 * MBTextManager, sets the condition result to true and returns false, so the game's own condition
 * body never runs and the check always succeeds. The oath prefix fills OATH_LINE_1 to OATH_LINE_4
 * from four separate switches, and the vassal prefix fills PLAYER_ACCEPTED_AS_VASSAL. The two
 * prefixes share no state.
 */
using HarmonyLib;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace ROT.HarmonyPatches.Core
{
    /// <summary>
    /// The target method is given by name as a string, so Harmony can only apply this patch while
    /// the behavior still has a method with exactly that name. Harmony uses the method called
    /// Prefix in this class as the prefix for this target because of its name.
    /// VassalObligationsPrefix carries its own attributes that name a different method of the same
    /// behavior.
    /// </summary>
    [HarmonyPatch(typeof(LordConversationsCampaignBehavior), "conversation_set_oath_phrases_on_condition")]
    public static class OathPatch
    {
        /// <summary>
        /// Sets the culture-specific oath lines spoken when swearing fealty.
        /// </summary>
        private static bool Prefix(ref bool __result)
        {
            // The culture id chooses every line below. With no conversation hero the
            // null-conditional gives null and the id becomes "default". No case lists "default",
            // so each switch falls to its final arm. Any other id not listed, and any difference
            // in letter case such as "Empire" against "empire", ends in that same final arm,
            // because matching is exact.
            var cultureID = Hero.OneToOneConversationHero?.Culture.StringId ?? "default";

            // The conversation partner's character may be null here. It is only passed on to set
            // the LORD properties and plays no part in choosing any line.
            CharacterObject? ch = CharacterObject.OneToOneConversationCharacter;

            // Registers the partner's properties in the text manager under the LORD prefix, so
            // text that refers to LORD fields resolves to this character. None of the oath strings
            // set below contain such a token themselves.
            StringHelpers.SetCharacterProperties("LORD", ch);
            
            // One variable is reused by all four switches. Each switch assigns it completely
            // before its value is stored, so text from one line never carries over into the next
            // variable.
            string line;

            // First Line
            line = cultureID switch
            {
                "empire" => "{=ROTsBHdyQnp}I swear by the Titan of Braavos and the Free City.",
                "khuzait" => "{=ROTCyxuVI58}Blood of my blood, I swear to ride in your name.",
                "battania" => "{=ROTkuDdoFxY}I swear by the Old Gods and the heart trees of the North.",
                "sturgia" => "{=ROTTrEjgIom}I swear by the salt and stone of the Iron Islands.",
                "aserai" => "{=ROT0aN26Xtz}I swear by the sands and sun of Dorne.",
                "crownlands" => "{=ROTdp8vPlMJqe}By the might of the Red Keep, I swear my fealty.",
                "dragonstone" => "{=ROTOW4DEcNCE9}By the Lord of Light and the justice of the Seven Kingdoms, I swear my fealty.",
                "freefolk" => "{=ROTywQUDAarFG}I kneel to no king, but I will fight by your side.",
                "ghiscari" => "{=ROTb8E5xV5x52}By the Harpy and the temples of Meereen, I swear my loyalty.",
                "lorathi" => "{=ROTS92RWB6wXJ}By the hidden gods of Lorath, I bind my fate to yours.",
                "lyseni" => "{=ROTAd7LLhwmNy}By the golden shores of Lys, I pledge my service.",
                "myrish" => "{=ROTs19xvrvey8}By the skilled hands of Myrish craftsmen, I vow my loyalty.",
                "nightswatch" => "{=ROTNQdoQESzwO}Hear my words and bear witness to my vow. Night gathers, and now my watch begins. It shall not end until my death.",
                "norvos" => "{=ROT9hH43eWRyx}By the axe-wielding priesthood of Norvos, I pledge my service.",
                "pentoshi" => "{=ROTThDgTuepHX}By the wealth and trade of Pentos, I give my word.",
                "qohorik" => "{=ROTNYdcgM4T4O}By the blacksmiths of Qohor, I pledge my strength.",
                "reach" => "{=ROTblqMvZpF3s}By the fields and harvests of the Reach, I pledge my fealty.",
                "river" => "{=ROTgT2SE5FBRV}By the rushing waters of the Trident, I swear my loyalty.",
                "sarnor" => "{=ROTY0rJox8My8}By the remnants of the Tall Men, I pledge my service.",
                "skagosi" => "{=ROTJUa6Qw8Co4}By the icy peaks of Skagos, I make this vow.",
                "stormlands" => "{=ROTuVRtnREhpS}By the storms of Shipbreaker Bay, I pledge my sword.",
                "summer" => "{=ROTKDBYpbfIPU}By the golden shores of the Summer Isles, I pledge my loyalty.",
                "tyroshi" => "{=ROTLzGyYkPHCS}By the dyes and colors of Tyrosh, I make this vow.",
                "vale" => "{=ROTGxByUUevjT}By the towering mountains of the Vale, I swear my service.",
                "volantine" => "{=ROTkD8pAJgzWs}By the tigers of Volantis, I pledge my loyalty.",
                "yiti" => "{=ROTU4CuYTmZy5}By the Jade Gates of Yiti, I pledge my loyalty.",
                "valyrian" => "{=ROTvNPdn1quaF}By the fires of Old Valyria, I swear my undying loyalty.",
                _ => "{=ROTPRvFYnFz}I swear by my land and my ancestors that I shall serve.",
            };
            // The first line goes through the string overload of SetTextVariable, and the next
            // three go through the TextObject overload. The value lives in the global text
            // manager, so it stays set after this method returns until a later call overwrites it.
            // For example, a hero whose culture id is "battania" leaves the Old Gods line here.
            MBTextManager.SetTextVariable("OATH_LINE_1", line);

            // Second Line
            line = cultureID switch
            {
                "empire" => "{=ROTu20xjUXi}The Iron Bank will have its due, and so shall my service.",
                "khuzait" => "{=ROTXuWCd65q}As long as my horse runs, I shall follow you.",
                "battania" => "{=ROTsrUOCQC3}Winter comes for us all, but together we shall stand.",
                "sturgia" => "{=ROTyBQLz5Vp2}What is dead may never die, but rises again harder and stronger.",
                "aserai" => "{=ROTonU6KjIU}Our land bows to no one, and I shall honor its strength.",
                "crownlands" => "{=ROTaFZhnSfBaU}Under the watchful eye of the Iron Throne, I pledge my sword.",
                "dragonstone" => "{=ROTophav5WqxE}Duty is heavier than a mountain, and I shall bear it as you do.",
                "freefolk" => "{=ROTIltd7LrlNy}Beyond the Wall, honor is our bond, and I will uphold it.",
                "ghiscari" => "{=ROTprgnwoRphV}The Ghiscari legions stood strong, and so shall I.",
                "lorathi" => "{=ROT3JhGTk8yTG}I swear by the whispers of the masked priests.",
                "lyseni" => "{=ROTOeuH9nM8Gn}Through coin and charm, my loyalty remains true.",
                "myrish" => "{=ROTJnegZu4CjI}The Free City of Myr stands, and so shall my pledge.",
                "nightswatch" => "{=ROTVxjbPNMV6N}I shall take no wife, hold no lands, father no children. I shall wear no crowns and win no glory. I shall live and die at my post.",
                "norvos" => "{=ROT6FS1sNh26Z}Through discipline and steel, my loyalty is bound.",
                "pentoshi" => "{=ROTaHabLnTppa}The Free City of Pentos prospers, and so shall my oath.",
                "qohorik" => "{=ROTDPSD1k9Ezp}The Unsullied stand unyielding, and so shall I.",
                "reach" => "{=ROTWBd9oy5iaV}Through honor and chivalry, I serve without question.",
                "river" => "{=ROT1whPTjqtpJ}Through war and peace, the rivers shall carry my oath.",
                "sarnor" => "{=ROThse9ztRrEL}Through the ruins of Sarnath, my oath shall endure.",
                "skagosi" => "{=ROTLp8BDAuvLm}Through stone and snow, my loyalty is unbreakable.",
                "stormlands" => "{=ROT5RJUA5951d}Through thunder and rain, I will never falter.",
                "summer" => "{=ROTHIgZWwKTJp}Through peace and wisdom, I swear to serve faithfully.",
                "tyroshi" => "{=ROT98O01mv2zY}The Free City of Tyrosh thrives, and so shall my loyalty.",
                "vale" => "{=ROTsZ7klI02jH}Through honor and nobility, my word remains unbroken.",
                "volantine" => "{=ROTUBvaeGSa4u}Through the Long Bridge, my oath shall never waver.",
                "yiti" => "{=ROTcAL1WIiK2R}Through the will of the God-Emperor, my oath is eternal.",
                "valyrian" => "{=ROT9fwWlaLSt7}Blood and flame shall bind my fate to the will of the dragonlords.",
                _ => "{=ROTsmCbkEVY}Through peace and war, my sword and strength are yours.",
            };
            // The second line is looked up on the same id. All four oath switches list the same
            // set of culture ids, so a culture with its own first line also has its own second,
            // third and fourth lines. Any culture without an entry gets all four default lines.
            MBTextManager.SetTextVariable("OATH_LINE_2", new TextObject(line));

            // Third line
            line = cultureID switch
            {
                "empire" => "{=ROT3QxMjdqQ}Through coin and steel, I shall defend my people.",
                "khuzait" => "{=ROTI7Af0Fqz}A Khal leads, and I shall ride at your side.",
                "battania" => "{=ROTOMx6HiTA}I shall keep my honor, for the North remembers.",
                "sturgia" => "{=ROTQatQBOHo}We do not sow, we take what is ours.",
                "aserai" => "{=ROTBb3VUTxd}By the spear and the sands, I shall strike down my enemies.",
                "crownlands" => "{=ROT45}Through fire and loyalty, I will serve without falter.",
                "dragonstone" => "{=ROT46}By fire and steel, I shall defend your claim and your cause.",
                "freefolk" => "{=ROT47}Through the cold and the storms, I stand true.",
                "ghiscari" => "{=ROT48}Through gold, trade, and steel, I uphold my pledge.",
                "lorathi" => "{=ROT49}Through cunning and secrecy, I will stand by you.",
                "lyseni" => "{=ROT50}I swear by the beauty and wealth of the Free City.",
                "myrish" => "{=ROT51}Through silk and steel, I will serve with honor.",
                "nightswatch" => "{=ROT52}I am the sword in the darkness. I am the watcher on the walls. I am the shield that guards the realms of men.",
                "norvos" => "{=ROT53}The bells of Norvos ring, and my oath echoes with them.",
                "pentoshi" => "{=ROT54}Through gold and diplomacy, my service is unwavering.",
                "qohorik" => "{=ROT55}Through the sacred steel of Qohor, I swear loyalty.",
                "reach" => "{=ROT56}The banners of the Reach wave, and so shall my oath stand.",
                "river" => "{=ROT57}May the currents of the Riverlands guide my blade.",
                "sarnor" => "{=ROT58}The Great Grass Sea has seen our glory, and it shall see my loyalty.",
                "skagosi" => "{=ROT59}The Old Gods watch, and I shall honor my oath.",
                "stormlands" => "{=ROT60}The Storm Lords endure, and so shall my loyalty.",
                "summer" => "{=ROT61}The Summer Isles prosper, and so shall my honor stand.",
                "tyroshi" => "{=ROT62}Through wit and cunning, my service is eternal.",
                "vale" => "{=ROT63}The Eyrie watches over, and so shall I stand true.",
                "volantine" => "{=ROT64}The Red Priests see all, and I swear by their fire.",
                "yiti" => "{=ROT66}The riches of the East are vast, but my word is unbreakable.",
                "valyrian" => "{=ROTQQ2Q7EilXJ}Through steel and sorcery, I shall stand as a guardian of our legacy.",
                _ => "{=ROTTic5FRi4}My word is my bond, and my honor is unyielding.",
            };
            // The third line follows the same pattern. Taken together, the four variables form one
            // oath read in order; for example, "nightswatch" splits the full watch vow across
            // OATH_LINE_1 to OATH_LINE_4.
            MBTextManager.SetTextVariable("OATH_LINE_3", new TextObject(line));

            // Fourth line
            line = cultureID switch
            {
                "empire" => "{=ROTshm2XxyO}The Titan stands tall, and so shall my oath.",
                "khuzait" => "{=ROTe4VeOnuF}May the Great Stallion guide us to glory.",
                "battania" => "{=ROTSj9Wfp80}The North remembers, and so shall I, until my last breath.",
                "sturgia" => "{=ROTfo93WE56}The sea is my home, and I shall never forsake my kin.",
                "aserai" => "{=ROTX0rM3IjM}Our will is unbroken, and neither shall my oath be.",
                "crownlands" => "{=ROTJPikcdSSqm}By the Seven, I swear to uphold my duty.",
                "dragonstone" => "{=ROT1MitatHNDw}The rightful king’s justice is absolute, and I shall uphold it.",
                "freefolk" => "{=ROTRDA22rRgmO}We kneel to no king, but I shall stand beside you in battle.",
                "ghiscari" => "{=ROTy77VNVzyJc}The old empire may have fallen, but my oath shall never break.",
                "lorathi" => "{=ROT0LGOhEn2FB}The shadows of Lorath whisper, but my loyalty is steadfast.",
                "lyseni" => "{=ROTsmdRR4UfPG}Through Lyseni charm and steel, I shall stand unyielding.",
                "myrish" => "{=ROTYGO81Seii8}The Myrish glass reflects my unyielding loyalty.",
                "nightswatch" => "{=ROTKIvKPXxkdF}I pledge my life and honor to the Night's Watch, for this night and all the nights to come.",
                "norvos" => "{=ROT2YTS0vvyDG}The Norvosi priests witness my vow and shall hold me to it.",
                "pentoshi" => "{=ROTbTtL0yzuxc}By the trade routes and walls of Pentos, I swear my faithfulness.",
                "qohorik" => "{=ROTgJad8mjPLf}The Black Goat of Qohor sees all, and my oath is true.",
                "reach" => "{=ROTeQ9JGJlzGz}The golden fields of the Reach shall never know my betrayal.",
                "river" => "{=ROTgrSt0ZZyaA}By the River Lords and their banners, I will never break my word.",
                "sarnor" => "{=ROTlXC0lLRvXP}The ruins of Sarnath whisper our past, but my oath is for the future.",
                "skagosi" => "{=ROTnJ3gBXnANU}The mammoths march, and my blade shall strike true.",
                "stormlands" => "{=ROTSS1O3czZMr}The thunder roars, and my loyalty stands against the storm.",
                "summer" => "{=ROT2ymC74JKjd}The sea sings, and my promise echoes through the waves.",
                "tyroshi" => "{=ROTj069FvEkz2}My word is dyed deep, as permanent as the colors of Tyrosh.",
                "vale" => "{=ROTKBAmOKiv5C}The Eyrie stands eternal, and so does my oath.",
                "volantine" => "{=ROT08wJFJA1Yc}By the flames of R’hllor and the strength of Volantis, I shall not waver.",
                "yiti" => "{=ROTrdPmNNfUsq}The empire of Yiti is vast, but my loyalty is greater.",
                "valyrian" => "{=ROTzt7y0vgnHA}Valyria may have fallen, but my oath shall endure for all time.",
                _ => "{=ROTTCkTnFI54}May my oath endure as long as the land itself.",
            };
            // The last of the four variables. All four are rewritten on every call, so a
            // conversation never shows a line left behind by an earlier hero of another culture.
            MBTextManager.SetTextVariable("OATH_LINE_4", new TextObject(line));

            // Return false to skip the original method, as we've modified the strings here.
            __result = true;
            // Because __result is set to true, the patched condition reports success on every
            // call. Because false is returned, Harmony skips the original body, so none of its own
            // checks or text setup run.
            return false;
        }

        ///<summary>
        ///Player joins a state as a vassal
        ///</summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(LordConversationsCampaignBehavior), "conversation_liege_states_obligations_to_vassal_on_condition")]
        private static bool VassalObligationsPrefix(ref bool __result)
        {
            // This is the same culture lookup as in the oath prefix, falling back to "default"
            // when no hero is in conversation. It is computed again here because the two prefixes
            // keep nothing between calls.
            var cultureID = Hero.OneToOneConversationHero?.Culture.StringId ?? "default";
            // This switch has a "vlandia" arm that the four oath switches lack. A hero with that
            // id therefore swears with the default oath lines but gives a culture-specific reply
            // here. Every other listed id appears in all five switches.
            string line = cultureID switch
            {
                "empire" => "{=ROTmOKg4yi4}From this day forward, you are recognized by the Free City of Braavos. Your rights shall be upheld, and your service shall be rewarded.",
                "khuzait" => "{=ROTmsfSpT5W}You are now blood of my blood, bonded to the Khalasar. You shall ride beside me, and we shall feast and fight as one.",
                "battania" => "{=ROTDM233Ot0}You are one of the North now. The North remembers, and so shall you. Stand with us, and we shall stand with you.",
                "sturgia" => "{=ROTEfYHgykZ}You have sworn to the Iron Islands. What is dead may never die, but rises again harder and stronger.",
                "aserai" => "{=ROTP7VxfvWh}You are bound to Dorne now. Our people do not kneel, nor shall you, but we shall defend one another with steel and fire.",
                "vlandia" => "{=ROT0DMiEkXr}You now serve under the might of the Westerlands. Honor and loyalty will be rewarded, and treachery will be punished.",
                "crownlands" => "{=ROT5tzzRIwtES}By the will of the Iron Throne, you are sworn as my vassal. Serve with honor and loyalty.",
                "dragonstone" => "{=ROTmpdOJzhKpq}The rightful king’s justice is absolute. In his name, I grant you protection and purpose.",
                "freefolk" => "{=ROT1XVAc0FyyB}You are no kneeler, but if you stand with us, we shall fight as one.",
                "ghiscari" => "{=ROTI5z5AkdQfP}The Old Empire of Ghis still stands in our blood. You now serve its will and dominion.",
                "lorathi" => "{=ROTJqnaSXVQpM}The masked priests see all. You are now part of our city, bound by oath and duty.",
                "lyseni" => "{=ROTDh743wbrpH}The captains of Lys welcome you among them. Serve wisely, and the city shall prosper.",
                "myrish" => "{=ROTeMCcGePxg8}The artisans and merchants of Myr accept you as one of their own. Honor your word, and riches shall follow.",
                "nightswatch" => "{=ROTZMflmFRQoK}You knelt a a boy; rise now, as a man of the Night's Watch!",
                "norvos" => "{=ROTqbEyC50sHF}The bells of Norvos ring for you. Serve with steel and obedience, and your place shall be honored.",
                "pentoshi" => "{=ROTYNue4whiVq}You are now under the protection of Pentos. Trade wisely, fight bravely, and your name shall be known.",
                "qohorik" => "{=ROTXkkTRt2rqQ}The sacred steel of Qohor welcomes you. Serve well, and you shall wield strength beyond measure.",
                "reach" => "{=ROTj4ovPYpk8v}The fields of the Reach provide for you, as long as you defend them with honor.",
                "river" => "{=ROTKRAC4hQ2b7}By the waters of the Trident, you are now part of our land. Guard it as your own.",
                "sarnor" => "{=ROTKcy8TlBF2M}The Tall Men stood mighty once, and you shall help restore that greatness.",
                "skagosi" => "{=ROTIncM86MSHY}Skagos is harsh, but you are strong. You are one of us now, bound by ice and stone.",
                "stormlands" => "{=ROTIRjNlOhtCR}The storm lords do not falter, and neither shall you. Serve with unshaken resolve.",
                "summer" => "{=ROT4jz2ocfadm}The Summer Isles welcome you as kin. Honor our traditions, and you shall be revered.",
                "tyroshi" => "{=ROTIHGFwXZ9vw}The vibrant colors of Tyrosh now claim you. Serve with cunning and flair, and your place shall be secure.",
                "vale" => "{=ROTe48ynEwRZB}The Vale stands high and unbroken, as shall you. Serve honorably, and the Eyrie shall protect you.",
                "volantine" => "{=ROTDI1HdXCImB}You are now sworn to the might of Volantis, where tigers rule and fire guides us.",
                "yiti" => "{=ROTSct7YLMmj7}The God-Emperor of Yiti recognizes you. Serve with wisdom, and the empire shall endure.",
                "valyrian" => "{=ROTc8G1Tf7yLp}You stand in the shadow of the dragonlords; your fate is now bound to the Freehold's legacy.",
                _ => "{=ROTKStgTGQy}You are now one of us. Serve well, and you shall be honored in war and peace.",
            };

            // Set the text variable
            MBTextManager.SetTextVariable("PLAYER_ACCEPTED_AS_VASSAL", line);

            // Return false to skip the original method
            __result = true;
            // As in the oath prefix, the original condition is skipped and reports true.
            // PLAYER_ACCEPTED_AS_VASSAL is therefore written on every call, replacing any reply
            // left from an earlier conversation.
            return false;
        }
    }
}
