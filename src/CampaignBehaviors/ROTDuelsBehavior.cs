using System;
using System.Linq;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Duels (integrating MolochsDuels). The player may challenge a lord whose clan tier is within
    /// AllowableClanTierDifference of the player's; the duel itself opens from the "Duels" menu
    /// once the conversation is over. Attacking the Night King's party raises the "nk_Duel" menu,
    /// where the player may face him alone; until he is beaten the player can neither capture,
    /// loot nor, once the duel is ready, leave that battle (see DuelPatches).
    /// </summary>
    internal class ROTDuelsBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Never null, so the duel patches also run when duels are turned off: the default
        /// instance is never registered and so never has a Night King battle.
        /// </summary>
        internal static ROTDuelsBehavior Instance = new ROTDuelsBehavior();

        /// <summary>
        /// Raised when a lord accepts a challenge; SubModule opens the "Duels" menu on the map.
        /// </summary>
        internal bool _duelStarted;

        /// <summary>
        /// Raised when a battle against the Night King's party starts; SubModule opens "nk_Duel".
        /// </summary>
        internal bool showNKDuelMenu;

        internal MapEvent NKBattle;
        internal bool nkDefeated;

        private Hero _duelOpponent;

        public ROTDuelsBehavior()
        {
            Instance = this;
        }

        private static Hero NightKing => Campaign.Current.GetCampaignBehavior<ROTOthersCampaignBehavior>()?.NightKing;

        /// <summary>
        /// True while the player, unhurt, is in the battle against the Night King's party, the
        /// Night King is free in that battle and has not been beaten.
        /// </summary>
        internal static bool DuelNightKingReady()
        {
            if (Instance?.NKBattle == null || Instance.nkDefeated || Hero.MainHero.IsWounded)
                return false;

            Hero nightKing = NightKing;
            return nightKing != null && nightKing.IsAlive && !nightKing.IsPrisoner &&
                   nightKing.PartyBelongedTo?.MapEvent == Instance.NKBattle;
        }

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.MapEventStarted.AddNonSerializedListener(this, OnMapEventStarted);
            CampaignEvents.MapEventEnded.AddNonSerializedListener(this, OnMapEventEnded);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnMapEventStarted(MapEvent mapEvent, PartyBase attackerParty, PartyBase defenderParty)
        {
            PartyBase nightKingParty = NightKing?.PartyBelongedTo?.Party;
            if (nightKingParty == null || !mapEvent.InvolvedParties.Contains(PartyBase.MainParty) ||
                !mapEvent.InvolvedParties.Contains(nightKingParty))
                return;

            NKBattle = mapEvent;
            nkDefeated = false;
            showNKDuelMenu = true;
        }

        private void OnMapEventEnded(MapEvent mapEvent)
        {
            if (mapEvent == NKBattle)
            {
                NKBattle = null;
                showNKDuelMenu = false;
            }
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            AddDialogs(starter);
            AddMenus(starter);
        }

        private void AddDialogs(CampaignGameStarter starter)
        {
            starter.AddPlayerLine("rot_duel_challenge", "hero_main_options", "rot_duel_challenge_response",
                new TextObject("{=ROTdl7cHallenge}I challenge you to a duel!").ToString(), CanChallenge, null, 100,
                (out TextObject explanation) =>
                {
                    explanation = TextObject.Empty;
                    Hero hero = Hero.OneToOneConversationHero;
                    if (Math.Abs(Clan.PlayerClan.Tier - hero.Clan.Tier) > ROTSettings.AllowableClanTierDifference)
                    {
                        explanation = new TextObject("{=ROTdlTierDiff}{HERO} will not duel someone whose house is so far from {?HERO.GENDER}her{?}his{\\?} own.");
                        StringHelpers.SetCharacterProperties("HERO", hero.CharacterObject, explanation);
                        return false;
                    }
                    if (Hero.MainHero.IsWounded || hero.IsWounded)
                    {
                        explanation = new TextObject("{=ROTdlWounded}No one is fit to fight a duel now.");
                        return false;
                    }
                    return true;
                });
            starter.AddDialogLine("rot_duel_accept", "rot_duel_challenge_response", "close_window",
                new TextObject("{=ROTdlAccept}So be it. Let steel decide between us.").ToString(), null,
                () =>
                {
                    _duelOpponent = Hero.OneToOneConversationHero;
                    _duelStarted = true;
                }, 100);
        }

        /// <summary>
        /// Any free lord or lady outside the player's clan, met in person (not through a raven).
        /// </summary>
        private bool CanChallenge()
        {
            Hero hero = Hero.OneToOneConversationHero;
            return hero != null && hero.IsLord && hero.Clan != null && hero.Clan != Clan.PlayerClan && !hero.IsPrisoner &&
                   hero != NightKing && SubModule.RavenBehavior?.IsPlayerInRavenConversation() != true;
        }

        private void AddMenus(CampaignGameStarter starter)
        {
            starter.AddGameMenu("Duels", "{=!}{DUEL_TEXT}",
                args =>
                {
                    MBTextManager.SetTextVariable("DUEL_TEXT", new TextObject("{=ROTdlMenuText}{OPPONENT} waits for you, blade drawn. The duel is to yield, not to the death.")
                        .SetTextVariable("OPPONENT", _duelOpponent?.Name ?? TextObject.Empty));
                },
                GameOverlays.MenuOverlayType.None, GameMenu.MenuFlags.None);
            starter.AddGameMenuOption("Duels", "duel_fight", "{=ROTdlFight}Fight the duel",
                args =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Mission;
                    return _duelOpponent != null;
                },
                args =>
                {
                    Hero opponent = _duelOpponent;
                    _duelOpponent = null;
                    GameMenu.ExitToLast();
                    StartDuel(opponent, winner => OnDuelEnded(opponent, winner));
                });
            starter.AddGameMenuOption("Duels", "duel_withdraw", "{=ROTdlWithdraw}Withdraw",
                args =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Leave;
                    return true;
                },
                args =>
                {
                    _duelOpponent = null;
                    GameMenu.ExitToLast();
                }, true);

            starter.AddGameMenu("nk_Duel", "{=ROTdlNKText}The Night King steps out of the ranks of the dead and waits for you, alone. His host will not fall while he stands.",
                null, GameOverlays.MenuOverlayType.None, GameMenu.MenuFlags.None);
            starter.AddGameMenuOption("nk_Duel", "nk_duel_fight", "{=ROTdlNKFight}Face the Night King",
                args =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Mission;
                    if (!DuelNightKingReady())
                    {
                        args.IsEnabled = false;
                        args.Tooltip = new TextObject("{=ROTdlNKNotReady}You cannot face the Night King now.");
                    }
                    return true;
                },
                args =>
                {
                    GameMenu.SwitchToMenu("encounter");
                    StartDuel(NightKing, OnNightKingDuelEnded);
                });
            starter.AddGameMenuOption("nk_Duel", "nk_duel_back", "{=ROTdlNKBack}Return to the battle",
                args =>
                {
                    args.optionLeaveType = GameMenuOption.LeaveType.Leave;
                    return true;
                },
                args => GameMenu.SwitchToMenu("encounter"), true);
        }

        /// <summary>
        /// The duel is fought in the arena of the town the player is in, or on the ground the
        /// player stands on.
        /// </summary>
        private static void StartDuel(Hero opponent, Action<CharacterObject> onDuelEnd)
        {
            Settlement settlement = Settlement.CurrentSettlement;
            Location arena = settlement is { IsTown: true } ? settlement.LocationComplex?.GetLocationWithId("arena") : null;
            string scene = arena != null
                ? arena.GetSceneName(settlement.Town.GetWallLevel())
                : PlayerEncounter.GetBattleSceneForMapPatch(Campaign.Current.MapSceneWrapper.GetMapPatchAtPosition(MobileParty.MainParty.Position2D));
            CampaignMission.OpenArenaDuelMission(scene, arena, opponent.CharacterObject, false, false, onDuelEnd, 100f);
        }

        private void OnDuelEnded(Hero opponent, CharacterObject winner)
        {
            if (winner == CharacterObject.PlayerCharacter)
                MBInformationManager.AddQuickInformation(new TextObject("{=ROTdlWon}You have bested {HERO} in single combat.").SetTextVariable("HERO", opponent.Name));
            else
                MBInformationManager.AddQuickInformation(new TextObject("{=ROTdlLost}{HERO} has bested you in single combat.").SetTextVariable("HERO", opponent.Name));
        }

        private void OnNightKingDuelEnded(CharacterObject winner)
        {
            nkDefeated = winner == CharacterObject.PlayerCharacter;
            TextObject text = nkDefeated
                ? new TextObject("{=ROTdlNKWon}The Night King falls before you!")
                : new TextObject("{=ROTdlNKLost}The Night King has struck you down.");
            InformationManager.DisplayMessage(new InformationMessage(text.ToString(), nkDefeated ? Colors.Green : Colors.Red));
        }
    }
}
