using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.SaveSystem;

namespace ROT.Ravens
{
    /// <summary>
    /// Ravens the player has sent. A raven flies from the player's position towards the hero's
    /// current position, fast enough to cross the map in RavenFlightTime days, and never takes
    /// longer than that. Once it arrives, a conversation with the hero opens on the map. Saved
    /// whole through ROTRavenBehavior.SyncData.
    /// </summary>
    internal class RavenManager
    {
        /// <summary>
        /// Per day already flown; a raven three days out is lost with a 9% chance on that day.
        /// </summary>
        private const float AccidentChancePerDayInFlight = 0.03f;

        internal class Raven
        {
            [SaveableField(1)] internal Hero Target;
            [SaveableField(2)] internal Vec2 Position;
            [SaveableField(3)] internal CampaignTime SentTime;
            [SaveableField(4)] internal bool Arrived;
        }

        [SaveableField(1)] private List<Raven> _ravens = new List<Raven>();

        /// <summary>
        /// The hero the player is talking to because a raven arrived; not saved, a conversation
        /// never spans a save.
        /// </summary>
        private Hero _conversationHero;

        internal static bool CanSendRavenWithCost(Hero hero, out TextObject reason)
        {
            reason = TextObject.Empty;
            if (hero == null || SubModule.RavenBehavior == null)
            {
                reason = new TextObject("{=ROTrvNoRaven}Ravens are not available.");
                return false;
            }

            if (hero == Hero.MainHero)
            {
                reason = new TextObject("{=ROTrvSelf}You cannot send a raven to yourself.");
                return false;
            }

            if (!hero.IsAlive)
            {
                reason = new TextObject("{=ROTrvDead}{HERO} is dead.").SetTextVariable("HERO", hero.Name);
                return false;
            }

            if (Hero.MainHero.IsPrisoner)
            {
                reason = new TextObject("{=ROTrvPlayerPrisoner}You cannot send ravens while you are held captive.");
                return false;
            }

            if (hero.IsPrisoner)
            {
                reason = new TextObject("{=ROTrvPrisoner}{HERO} is held captive and cannot receive ravens.").SetTextVariable("HERO", hero.Name);
                return false;
            }

            if (SubModule.RavenBehavior.HasRavenBeenDispatched(hero))
            {
                reason = new TextObject("{=ROTrvDispatched}A raven is already on its way to {HERO}.").SetTextVariable("HERO", hero.Name);
                return false;
            }

            // Restricted ravens reach only people the player has met or is likely to know of,
            // such as the rulers of the realms.
            if (ROTSettings.EnableRavenRestictions && !hero.HasMet && !hero.IsKnownToPlayer && !hero.IsKingdomLeader)
            {
                reason = new TextObject("{=ROTrvUnknown}You do not know {HERO} well enough to send a raven.").SetTextVariable("HERO", hero.Name);
                return false;
            }

            int cost = ROTSettings.SendRavenGoldCost;
            if (Hero.MainHero.Gold < cost)
            {
                reason = new TextObject("{=ROTrvGold}You need {GOLD}{GOLD_ICON} to send a raven.").SetTextVariable("GOLD", cost);
                return false;
            }

            return true;
        }

        internal void SendRavenWithCost(Hero hero)
        {
            if (!CanSendRavenWithCost(hero, out var reason))
            {
                InformationManager.DisplayMessage(new InformationMessage(reason.ToString(), Colors.Red));
                return;
            }

            GiveGoldAction.ApplyBetweenCharacters(Hero.MainHero, null, ROTSettings.SendRavenGoldCost, false);
            _ravens.Add(new Raven
            {
                Target = hero,
                Position = MobileParty.MainParty.Position2D,
                SentTime = CampaignTime.Now,
                // With no flight time the raven is delivered on the next tick.
                Arrived = ROTSettings.RavenFlightTime <= 0
            });

            MBInformationManager.AddQuickInformation(new TextObject("{=ROTrvSent}You sent a raven to {HERO}.").SetTextVariable("HERO", hero.Name));
        }

        internal bool HasRavenBeenDispatched(Hero hero) => _ravens.Any(r => r.Target == hero);

        internal bool IsPlayerInRavenConversation() => _conversationHero != null && Hero.OneToOneConversationHero == _conversationHero;

        /// <summary>
        /// Hourly: each raven flies towards where its hero is now; it arrives when it reaches the
        /// hero or when RavenFlightTime days have passed, whichever comes first.
        /// </summary>
        internal void UpdateRavenPositions()
        {
            float maxHours = ROTSettings.RavenFlightTime * 24f;
            float speed = maxHours > 0f ? Campaign.MapDiagonal / maxHours : float.MaxValue;
            foreach (Raven raven in _ravens.Where(r => !r.Arrived).ToList())
            {
                if (!raven.Target.IsAlive)
                {
                    _ravens.Remove(raven);
                    InformationManager.DisplayMessage(new InformationMessage(new TextObject("{=ROTrvReturned}Your raven returned; {HERO} is dead.").SetTextVariable("HERO", raven.Target.Name).ToString()));
                    continue;
                }

                Vec2 target = raven.Target.PartyBelongedTo?.Position2D ?? raven.Target.CurrentSettlement?.GatePosition ?? raven.Target.HomeSettlement?.GatePosition ?? raven.Position;
                float distance = raven.Position.Distance(target);
                if (distance <= speed || raven.SentTime.ElapsedHoursUntilNow >= maxHours)
                {
                    raven.Position = target;
                    raven.Arrived = true;
                    continue;
                }

                float step = speed / distance;
                raven.Position = new Vec2(raven.Position.X + (target.X - raven.Position.X) * step, raven.Position.Y + (target.Y - raven.Position.Y) * step);
            }
        }

        /// <summary>
        /// Daily: the longer a raven has been flying, the likelier it is lost on that day.
        /// </summary>
        internal void CheckForAccidents()
        {
            if (!ROTSettings.EnableRavenAccidents)
                return;

            foreach (Raven raven in _ravens.Where(r => !r.Arrived).ToList())
            {
                if (MBRandom.RandomFloat < AccidentChancePerDayInFlight * raven.SentTime.ElapsedDaysUntilNow)
                {
                    _ravens.Remove(raven);
                    InformationManager.DisplayMessage(new InformationMessage(new TextObject("{=ROTrvLost}Your raven to {HERO} never arrived.").SetTextVariable("HERO", raven.Target.Name).ToString(), Colors.Red));
                }
            }
        }

        /// <summary>
        /// Ticks from the session launch on, so ravens that arrived before a save are delivered
        /// after loading it: an arrived raven opens a conversation with its hero once the player
        /// is free on the map.
        /// </summary>
        internal void OnAfterSaveLoad(float dt)
        {
            if (_conversationHero != null && !Campaign.Current.ConversationManager.IsConversationInProgress)
                _conversationHero = null;

            Raven raven = _ravens.FirstOrDefault(r => r.Arrived);
            if (raven == null || _conversationHero != null)
                return;

            if (GameStateManager.Current.ActiveState is not MapState || PlayerEncounter.Current != null ||
                Campaign.Current.ConversationManager.IsConversationInProgress || Hero.MainHero.IsPrisoner)
                return;

            _ravens.Remove(raven);
            Hero hero = raven.Target;
            if (!hero.IsAlive || hero.IsPrisoner)
            {
                InformationManager.DisplayMessage(new InformationMessage(new TextObject("{=ROTrvUndelivered}Your raven could not be delivered to {HERO}.").SetTextVariable("HERO", hero.Name).ToString()));
                return;
            }

            MBInformationManager.AddQuickInformation(new TextObject("{=ROTrvArrived}Your raven has reached {HERO}.").SetTextVariable("HERO", hero.Name));
            _conversationHero = hero;
            CampaignMapConversation.OpenConversation(
                new ConversationCharacterData(CharacterObject.PlayerCharacter, MobileParty.MainParty.Party),
                new ConversationCharacterData(hero.CharacterObject, hero.PartyBelongedTo?.Party));
        }
    }
}
