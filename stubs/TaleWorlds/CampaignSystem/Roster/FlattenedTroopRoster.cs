// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem.Roster
{
    public class FlattenedTroopRoster : IEnumerable<FlattenedTroopRosterElement>
    {
        private readonly List<FlattenedTroopRosterElement> _elements = new List<FlattenedTroopRosterElement>();

        public int Count => _elements.Count;

        public void Add(CharacterObject troop, bool isWounded = false, int xp = 0)
        {
            _elements.Add(new FlattenedTroopRosterElement(troop, isWounded, xp));
        }

        public void RemoveIf(Predicate<FlattenedTroopRosterElement> match)
        {
            _elements.RemoveAll(match);
        }

        public IEnumerator<FlattenedTroopRosterElement> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
