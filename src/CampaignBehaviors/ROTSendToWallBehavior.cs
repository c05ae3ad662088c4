/*
 * Adds a player dialogue line that lets a kingdom leader sentence a prisoner to The Wall. The
 * prisoner must be the current conversation partner and held in the main party. The first delegate
 * decides whether the line shows at all and fills its text. The clickable-condition delegate
 * gathers every blocking reason into one explanation and disables the line if there are any. The
 * consequence changes relations, releases the prisoner, moves them into the smallest Night's Watch
 * clan and announces the sentence. A single NPC reply then ends the conversation.
 */
using System;
using System.Linq;
using Helpers;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;

namespace ROT.CampaignBehaviors
{
	class ROTSendToWallBehavior : CampaignBehaviorBase
	{
		public override void RegisterEvents()
		{
			CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
		}

		private void OnSessionLaunched(CampaignGameStarter starter)
		{
			//conversation options
			starter.AddPlayerLine("off_to_the_wall", "hero_main_options", "im_off_to_the_wall_bye", "{=!}{WALLTEXT}",
				delegate
				{
					if (!Hero.MainHero.IsKingdomLeader) return false;
					if (ROTKingdoms.NightsWatch.IsEliminated) return false;
					// A Night's Watch clan must exist for the sentenced hero to be placed into.
					if (ROTKingdoms.NightsWatch.Clans.Count == 0) return false;
					if (Hero.OneToOneConversationHero.MapFaction == ROTKingdoms.NightsWatch) return false; //if hero is from the Night's Watch, you shouldn't be able to banish them
					if (Hero.MainHero.MapFaction == ROTKingdoms.NightsWatch) return false; //if the player is a Night's Watch member, you shouldn't be able to banish others
					if (Hero.MainHero.MapFaction == ROTKingdoms.FreeFolk) return false; //if the player is a Free Folk member, you shouldn't be able to banish others

					// Comparing with == true makes a missing main party or prison roster count as
					// "not a prisoner", which hides the line.
					if (MobileParty.MainParty?.PrisonRoster?.GetTroopRoster().Any(e =>
						    e.Character.Equals(CharacterObject.OneToOneConversationCharacter)) == true)
					{
						TextObject wallText = new TextObject("{=ROTpcIHxVeN}Let it not be said that I am not a merciful {?HERO.GENDER}queen{?}king{\\?}. Though I could execute you for taking up arms against me, I instead sentence you to life at The Wall.");
						// Binding HERO to the player character lets the gender switch choose queen
						// or king.
						StringHelpers.SetCharacterProperties("HERO", CharacterObject.PlayerCharacter, wallText);

						// Fills the {WALLTEXT} placeholder used as this line's text.
						MBTextManager.SetTextVariable("WALLTEXT", wallText);

						return true;
					}
					else return false;
				},
				delegate
				{
					// Vassal
					var hero = Hero.OneToOneConversationHero;
					// Costs 50 relation with the prisoner and 10 with their faction leader. The
					// faction is still the prisoner's old one here because the clan changes
					// further down.
					ChangeRelationAction.ApplyPlayerRelation(hero, -50, true, true);
					ChangeRelationAction.ApplyPlayerRelation(hero.MapFaction.Leader, -10, true, true);

					ChangeRelationAction.ApplyPlayerRelation(ROTKingdoms.NightsWatch.Leader, 10, true, true);

					//the wall
					EndCaptivityAction.ApplyByReleasedByChoice(hero, Hero.MainHero);

					// Among non-mercenary Night's Watch clans, takes the one with the fewest
					// heroes. For counts of 5, 3 and 3, the first clan with 3 wins because OrderBy
					// keeps ties in their original order.
					hero.Clan = ROTKingdoms.NightsWatch.Clans.Where(c => !c.IsUnderMercenaryService).OrderBy(c => c.Heroes.Count())
						.FirstOrDefault(); //adds them to smallest Night's Watch clan

					// Runs after the clan change, so the relation bonus goes to the leader of the
					// new Night's Watch clan.
					ChangeRelationAction.ApplyPlayerRelation(hero.Clan.Leader, 10, true, true);

					var sentenceText = new TextObject("{=ROTjmCanLd1}By order of {?HERO.GENDER}Her{?}His{\\?} Grace {?HERO.GENDER}Queen{?}King{\\?} {HERO.NAME}, {PRISONER.NAME} is hereby sentenced to life on The Wall.");
					StringHelpers.SetCharacterProperties("HERO", CharacterObject.PlayerCharacter, sentenceText);
					StringHelpers.SetCharacterProperties("PRISONER", hero.CharacterObject, sentenceText);

					InformationManager.DisplayMessage(new InformationMessage(sentenceText.ToString(), Colors.Magenta));
				}, 100, (out TextObject explanation) =>
				{
					// Each failed rule appends its reason, with a blank line inserted only when
					// text already exists. A female prisoner while King's Landing is not held
					// yields two sentences separated by one blank line.
					var explanationString = string.Empty;
					var lineBreaks = Environment.NewLine + Environment.NewLine;
					var hero = Hero.OneToOneConversationHero;

					// King's Landing counts as held only when its faction is the player clan's
					// kingdom.
					if (Clan.PlayerClan.Kingdom != ROTSettlements.KingsLanding.MapFaction)
					{
						explanationString += string.IsNullOrEmpty(explanationString) ? "" : lineBreaks;
						explanationString += new TextObject("{=ROTz8WJdYlu}Your faction must hold King's Landing to legitimately send a prisoner to The Wall.");
					}

					if (Hero.MainHero.MapFaction.IsAtWarWith(ROTKingdoms.NightsWatch))
					{
						explanationString += string.IsNullOrEmpty(explanationString) ? "" : lineBreaks;
						explanationString += new TextObject("{=ROTElv9ejpH}You cannot send anyone to The Wall while you are at war with the Night's Watch.");
					}

					if (hero.IsKingdomLeader)
					{
						explanationString += string.IsNullOrEmpty(explanationString) ? "" : lineBreaks;
						explanationString += new TextObject("{=ROTQZI57ao1}You cannot send faction leaders to The Wall.");
					}

					if (hero.MapFaction == ROTKingdoms.FreeFolk)
					{
						explanationString += string.IsNullOrEmpty(explanationString) ? "" : lineBreaks;
						explanationString += new TextObject("{=ROTfTUN1jL1}The Free Folk will not serve on The Wall.");
					}

					if (hero.IsFemale)
					{
						explanationString += string.IsNullOrEmpty(explanationString) ? "" : lineBreaks;
						explanationString += new TextObject("{=ROTdbmVB5SX}You cannot send women to The Wall.");
					}

					if (!hero.IsWesterosi())
					{
						explanationString += string.IsNullOrEmpty(explanationString) ? "" : lineBreaks;
						explanationString += new TextObject("{=ROTNBjHYne9}You can only sentence lords who live in Westeros to The Wall.");
					}

					// No reasons means the line stays clickable with no explanation.
					if (string.IsNullOrEmpty(explanationString))
					{
						explanation = TextObject.Empty;
						return true;
					}

					// When any reason exists, the option is disabled and the joined reasons are
					// shown.
					explanation = new TextObject($"{{=!}}{explanationString}");
					return false;
				});

			// The only reply to the line, shown unconditionally; it leads to "end" and does
			// nothing more.
			starter.AddDialogLine("im_off_to_the_wall_bye", "im_off_to_the_wall_bye", "end", "{=dzXaXKaC}Very well.[ib:weary2]", () =>
			{
				return true;
			}, () =>
			{
			}, 100, null);
		}

		/// <summary>
		/// Nothing is saved because the behavior keeps no state.
		/// </summary>
		public override void SyncData(IDataStore dataStore)
		{
		}
	}
}
