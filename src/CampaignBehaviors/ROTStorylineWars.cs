/*
 * Keeps a saved list of story wars between pairs of factions and makes them happen in the
 * campaign. A new game seeds the list. Story events from ROTEvents look up entries by WarID, call
 * Trigger on them and replace their flavor text. Each daily tick drops entries with an eliminated
 * side, then has Faction1 declare war on Faction2 for every remaining entry that Enforced accepts
 * and whose sides are not already at war. A separate listener makes the Night's Watch defenders
 * declare on the player's kingdom, and SyncData saves the list while listeners are registered
 * again on every load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace ROT.CampaignBehaviors
{
    public class ROTStorylineWars : CampaignBehaviorBase
    {
        /// <summary>
        /// Recomputed on every read by scanning Kingdom.All. It is null when the player clan rules
        /// no kingdom, which OnWarDeclared checks before using it.
        /// </summary>
        internal Kingdom PlayerKingdom => Kingdom.All.FirstOrDefault(k => k?.RulingClan != null && k.RulingClan.Equals(Clan.PlayerClan));
        /// <summary>
        /// A new array is built on each read. OnWarDeclared skips null entries, so a kingdom that
        /// does not exist in the campaign only leaves a gap.
        /// </summary>
        internal Kingdom[] NightsWatchDefenders => new Kingdom[] { Misc.ROTKingdoms.TheNorth, Misc.ROTKingdoms.Westerlands, Misc.ROTKingdoms.Dragonstone, Misc.ROTKingdoms.Stormlands, Misc.ROTKingdoms.Riverlands, Misc.ROTKingdoms.Dorne, Misc.ROTKingdoms.TheVale, Misc.ROTKingdoms.IronIslands, Misc.ROTKingdoms.TheReach, Misc.ROTKingdoms.HouseTargaryen, Misc.ROTKingdoms.HouseTargaryenAegon };

        /// <summary>
        /// Not readonly because SyncData assigns it by ref when a save is loaded.
        /// </summary>
        private List<ROTStorylineWar> _storyLineWars = new List<ROTStorylineWar>();
        private readonly TextObject _storyEventsString = new TextObject("{=ROTJzkHAYwl}Triggered by story events");
        private readonly TextObject _reachAlliedRenly = new TextObject("{=ROTMwqJVNTU}The Reach allied with the Westerlands after Renly's death");

        /// <summary>
        /// Set to true just before EnforceWars' DeclareWarAction call and back to false just after,
        /// so anything that runs during that call can see the declaration came from here.
        /// </summary>
        internal bool CallingDeclareWar = false;

        /// <summary>
        /// ToList hands out a new list, so adding or removing on it leaves the stored list alone.
        /// The war objects inside are shared, though, and changing them changes the stored entries.
        /// </summary>
        internal List<ROTStorylineWar> Wars => _storyLineWars.ToList();

        public ROTStorylineWars()
        {
            // One instance is made per campaign start, before any behaviour registers its
            // listeners, so the previous campaign's listeners are dropped here.
            ROTEvents.Clear();
        }

        public override void RegisterEvents()
        {
            // Runs only for a new game; on a loaded game the list comes from SyncData instead.
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, OnNewGameCreated);
            CampaignEvents.WarDeclared.AddNonSerializedListener(this, OnWarDeclared);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, EnforceWars);
            CampaignEvents.KingdomDestroyedEvent.AddNonSerializedListener(this, OnKingdomDestroyed);

            ROTEvents.StealDaenerysDragonEvent.AddNonSerializedListener(this, OnStealDaenerysDragon);
            ROTEvents.RedWeddingEvent.AddNonSerializedListener(this, OnTheRedWedding);
            ROTEvents.RenlyDeathEvent.AddNonSerializedListener(this, OnRenlysDeath);
            ROTEvents.NedDeathEvent.AddNonSerializedListener(this, OnNedDeath);
            ROTEvents.DaenerysInvasionEvent.AddNonSerializedListener(this, OnDaenerysInvasion);
            ROTEvents.AegonInvasionEvent.AddNonSerializedListener(this, OnAegonInvasion);
        }

        private void OnNewGameCreated(CampaignGameStarter gameStarter)
        {
            // Only entries given a WarID can be found by GetWar and the story handlers. The others
            // act only through IsWarForced and EnforceWars.
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Dragonstone, Misc.ROTKingdoms.Westerlands, 135, 0, true, false, false, null, new TextObject("{=ROTpGzAPhnU}Part of the War of the Five Kings, Stannis Baratheon declares himself the rightful heir to the iron throne.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Westerlands, Misc.ROTKingdoms.Riverlands, 25, 0, true, false, false, null, new TextObject("{=ROTV744CNGQ}The first combat of the War of the Five Kings, the Westerlands invades the Riverlands, laying siege to Riverrun.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheReach, Misc.ROTKingdoms.Riverlands, 0, 0, true, true, false, _storyEventsString, _reachAlliedRenly, WarID.FIVE_KINGS_REACH_RIVERLANDS));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheReach, Misc.ROTKingdoms.TheNorth, 0, 0, true, true, false, _storyEventsString, _reachAlliedRenly, WarID.FIVE_KINGS_REACH_NORTH));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheReach, Misc.ROTKingdoms.Dragonstone, 135, 0, true, false, false, null, new TextObject("{=ROTnKBnEwId}The Reach allies with the Stormlands during the War of the Five Kings.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Stormlands, Misc.ROTKingdoms.Westerlands, 135, 0, true, false, false, null, new TextObject("{=ROTX6v5HtfL}Part of the War of the Five Kings, Renly Baratheon declares himself the heir to the iron throne.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Westerlands, Misc.ROTKingdoms.TheReach, 135, 0, true, true, true, null, new TextObject("{=ROTnKBnEwId}The Reach allies with the Stormlands during the War of the Five Kings."), WarID.FIVE_KINGS_WESTERLANDS_REACH));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.IronIslands, Misc.ROTKingdoms.TheNorth, 150, 235, true, false, false, null, new TextObject("{=ROTjyDNOqwN}With the Northern forces occupied in the south, Balon Greyjoy orders his Ironborn to reave the North.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheVale, Misc.ROTKingdoms.IronIslands, 5, 250, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheReach, Misc.ROTKingdoms.Dorne, 5, 135, true, false, false, null, new TextObject("{=reachdornefued}The Reach and Dorne feud go backs for centuries.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheVale, Misc.ROTKingdoms.Westerlands, 0, 0, true, true, false, _storyEventsString, null, WarID.DANY_INVASION_VALE_WESTERLANDS));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.HouseTargaryen, Misc.ROTKingdoms.Westerlands, 0, 0, true, true, false, _storyEventsString, null, WarID.DANY_INVASION_TARGARYEN_WESTERLANDS));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Dorne, Misc.ROTKingdoms.Westerlands, 0, 0, true, true, false, _storyEventsString, null, WarID.DANY_INVASION_DORNE_WESTERLANDS));
            // The second side here is the player clan rather than a kingdom.
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.HouseTargaryen, Clan.PlayerClan, 0, 0, true, true, false, new TextObject("{=ROTcob75sRb}Triggered by stealing one of Daenerys dragons"), null, WarID.DANYS_REVENGE));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Dragonstone, Misc.ROTKingdoms.Stormlands, 0, 0, true, false, false, null, new TextObject("{=ROTpGzAPhnU}Part of the War of the Five Kings, Stannis Baratheon declares himself the rightful heir to the Iron Throne.")));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.NightsWatch, Misc.ROTKingdoms.FreeFolk, 0, 0, true, false, false, null, new TextObject("{=ROTYk72XCyv}The Night's Watch have been fighting the Free Folk for thousands of years.")));
            // North against Westerlands appears twice, here and in the last entry. Only this one
            // has a WarID, so the Ned and Red Wedding handlers reach only this one, while
            // IsWarForced counts both.
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheNorth, Misc.ROTKingdoms.Westerlands, 0, 0, true, true, false, _storyEventsString, null, WarID.FIVE_KINGS_NORTH_WESTERLANDS));
			_storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Braavos, Misc.ROTKingdoms.Lorath, 5, 200, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Tyrosh, Misc.ROTKingdoms.Lys, 5, 200, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Pentos, Misc.ROTKingdoms.Myr, 5, 200, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Norvos, Misc.ROTKingdoms.Qohor, 5, 200, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Volantis, Misc.ROTKingdoms.HouseTargaryenAegon, 5, 200, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.DothrakiHorde, Misc.ROTKingdoms.HouseTargaryen, 5, 200, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.Sarnor, Misc.ROTKingdoms.HouseTargaryen, 5, 100, true, false, false));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.HouseTargaryenAegon, Misc.ROTKingdoms.Westerlands, 0, 0, true, true, false, _storyEventsString, null, WarID.AEGON_INVASION_WESTERLANDS));
            _storyLineWars.Add(new ROTStorylineWar(Misc.ROTKingdoms.TheNorth, Misc.ROTKingdoms.Westerlands, 350, 0, true, false, false, null, new TextObject("{=jonkotn}Revenge of the King in the North.")));
        }

        private void OnStealDaenerysDragon(ItemObject dragon)
        {
            // If the entry was already removed because a side was eliminated, the lookup returns
            // null and nothing happens.
            GetWar(WarID.DANYS_REVENGE)?.Trigger(true);
        }

        private void OnKingdomDestroyed(Kingdom kingdom)
        {
            // Only the text changes here; EnforceWars removes the entry on its next daily tick
            // once a side reports IsEliminated.
            foreach (var war in _storyLineWars)
            {
                if (war.Faction1 == kingdom || war.Faction2 == kingdom)
                {
                    war.FlavorText = new TextObject("{=ROTsY64fiEg}The {KINGDOM} is no more.");
                    war.FlavorText.SetTextVariable("KINGDOM", kingdom.Name);
                }
            }
        }

        private void OnNedDeath()
        {
            ROTStorylineWar war = GetWar(WarID.FIVE_KINGS_NORTH_WESTERLANDS);
            if (war != null)
            {
                war.Trigger(true);
                war.FlavorText = new TextObject("{=ROTcAJw9fdA}Robb Stark marches on the south after the execution of his father");
            }
        }

        /// <summary>
        /// With robbAlive true both lookups still run, but nothing is changed. If the
        /// North–Westerlands entry is missing, the method returns before it reaches the Reach–North
        /// entry.
        /// </summary>
        private void OnTheRedWedding(bool robbAlive)
        {
            ROTStorylineWar war = GetWar(WarID.FIVE_KINGS_NORTH_WESTERLANDS);
            if (war == null)
            {
                return;
            }

            if (!robbAlive)
            {
                war.Trigger(false);
                war.FlavorText = new TextObject("{=ROTby4y4VLq}With Robb Stark murdered at the Red Wedding, the North is crippled");
            }

            war = GetWar(WarID.FIVE_KINGS_REACH_NORTH);
            if (war == null)
            {
                return;
            }

            if (!robbAlive)
            {
                war.Trigger(false);
                war.FlavorText = _reachAlliedRenly;
            }
        }

        private void OnRenlysDeath()
        {
            // One event calls Trigger with true on Reach–Riverlands and with false on
            // Westerlands–Reach, and both get the same flavor text. Each lookup is independent, so
            // one missing entry does not stop the other.
            var war = GetWar(WarID.FIVE_KINGS_REACH_RIVERLANDS);
            if (war != null)
            {
                war.Trigger(true);
                war.FlavorText = _reachAlliedRenly;
            }

            war = GetWar(WarID.FIVE_KINGS_WESTERLANDS_REACH);
            if (war != null)
            {
                war.Trigger(false);
                war.FlavorText = _reachAlliedRenly;
            }
        }

        private void OnDaenerysInvasion()
        {
            // Three independent lookups; a missing entry is skipped without affecting the other
            // two.
            var war = GetWar(WarID.DANY_INVASION_VALE_WESTERLANDS);
            if (war != null)
            {
                war.Trigger(true);
                war.FlavorText = new TextObject("{=ROT2DQI72Ci}The Vale allied with the King in the North");
            }
            war = GetWar(WarID.DANY_INVASION_TARGARYEN_WESTERLANDS);
            if (war != null)
            {
                war.Trigger(true);
                war.FlavorText = new TextObject("{=ROTwfLwlvCN}Daenerys has arrived in Westeros to claim the Iron Throne");
            }
            war = GetWar(WarID.DANY_INVASION_DORNE_WESTERLANDS);
            
            if (war != null)
            {
                war.Trigger(true);
                war.FlavorText = new TextObject("{=ROTTN8sSLN0}The Dornish sided with Daenerys against the Lannisters");
            }
		}


		private void OnAegonInvasion()
		{
			var war = GetWar(WarID.AEGON_INVASION_WESTERLANDS);

			if (war != null)
			{
				war.Trigger(true);
				war.FlavorText = new TextObject("{=aegoninvasion}Aegon has arrived in Westeros to clain the Iron Throne");
			}
		}

		internal bool IsWarForced(IFaction k1, IFaction k2)
        {
            // Matches the pair in either order, so asking for (A, B) finds an entry stored as (B,
            // A). It returns false when no entry matches or none of the matches is enforced, and
            // the out value of Enforced is discarded.
            return _storyLineWars.Where(w => new IFaction[] { k1, k2 }.Contains(w.Faction1) && new IFaction[] { k1, k2 }.Contains(w.Faction2)).Any(f => f.Enforced(out _));
        }

        internal ROTStorylineWar GetWar(WarID id)
        {
            // The NONE check makes GetWar(WarID.NONE) return null, even though custom wars carry
            // NONE. With duplicate ids, the first entry in list order wins.
            return _storyLineWars.FirstOrDefault(w => w.Id != WarID.NONE && w.Id == id);
        }

        private void EnforceWars()
        {
            // Nothing is enforced until one full day has passed since the campaign started.
            if (Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow < 1f)
            {
                return;
            }
            // Enumerable.Reverse buffers the list before yielding anything, so removing from
            // _storyLineWars inside this loop does not break the enumeration.
            foreach (ROTStorylineWar war in _storyLineWars.AsEnumerable().Reverse())
            {
                // A null side does not cause removal. The entry stays in the list, and the next
                // loop skips it.
                if (war.Faction1?.IsEliminated == true || war.Faction2?.IsEliminated == true)
                {
                    _storyLineWars.Remove(war);
                }
            }
            foreach (ROTStorylineWar war in _storyLineWars)
            {
                if (war.Faction1 != null && !war.Faction1.IsEliminated && war.Faction2 != null && !war.Faction2.IsEliminated)
                {
                    if (war.Enforced(out _))
                    {
                        // Declaring only when the sides are not already at war keeps this from
                        // firing again every day.
                        if (!FactionManager.IsAtWarAgainstFaction(war.Faction1, war.Faction2))
                        {
                            CallingDeclareWar = true;
                            // Faction1 is always the declaring side here, so the order of the pair
                            // matters for enforcement even though IsWarForced ignores it.
                            DeclareWarAction.ApplyByDefault(war.Faction1, war.Faction2);
                            CallingDeclareWar = false;
                        }
                    }
                }
            }
        }

        internal ROTStorylineWar AddCustomWar(IFaction f1, IFaction f2)
        {
            // Returns null when an enforced entry already covers the pair in either order. A
            // matching entry that is not enforced does not block the add.
            if (IsWarForced(f1, f2))
            {
                return null;
            }

            // Marked custom with id NONE, so GetWar never returns it and only DeleteCustomWar or
            // an eliminated side removes it.
            ROTStorylineWar war = new ROTStorylineWar(f1, f2, 0, 0, true, false, false, null, null, WarID.NONE, true);
            _storyLineWars.Add(war);
            return war;
        }

        internal void DeleteCustomWar(ROTStorylineWar war)
        {
            // Removes by reference and only custom entries, so passing a story entry or null
            // leaves the list unchanged.
            _storyLineWars.RemoveAll(w => w == war && w.IsCustom);
        }

        /// <summary>
        /// If the setting is on and the player's kingdom is one side of a war with the Night's
        /// Watch, the defender kingdoms declare war on the player's kingdom.
        /// </summary>
        private void OnWarDeclared(IFaction faction1, IFaction faction2, DeclareWarAction.DeclareWarDetail declareWarDetail)
        {
            List<IFaction> factions = new List<IFaction>() { faction1, faction2 };
            if(!ROTSettings.KingsProtectNightsWatch)
            {
                return;
            }
            // Whichever side declared, the player's kingdom and the Night's Watch must be the two
            // factions in this declaration.
            if(PlayerKingdom != null && factions.Contains(Misc.ROTKingdoms.NightsWatch) && factions.Contains(PlayerKingdom))
            {
                // A player ruling the Free Folk gets no defender response.
                if(PlayerKingdom.Equals(Misc.ROTKingdoms.FreeFolk))
                {
                    return;
                }
                foreach(Kingdom k in NightsWatchDefenders)
                {
                    // Skips null slots and the player's own kingdom when it is one of the
                    // defenders.
                    if(k!= null && !k.Equals(PlayerKingdom))
                    {
                        // Declares on the player's kingdom, whichever side declared.
                        DeclareWarAction.ApplyByDefault(k, PlayerKingdom);
                    }
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
            // The key string must stay the same, or saves written with the old key will not load
            // this list.
            dataStore.SyncData("_storyLineWars", ref _storyLineWars);
        }
    }
}
