// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Roster
{
    public class TroopRoster : IEnumerable<TroopRosterElement>
    {
        private readonly List<TroopRosterElement> _elements = new List<TroopRosterElement>();

        public TroopRoster(PartyBase ownerParty = null)
        {
            OwnerParty = ownerParty;
        }

        public PartyBase OwnerParty { get; }

        public int Count => _elements.Count;

        public int TotalManCount => _elements.Sum(e => e.Number);

        public int TotalWounded => _elements.Sum(e => e.WoundedNumber);

        public int TotalHealthyCount => TotalManCount - TotalWounded;

        public int TotalHeroes => _elements.Where(e => e.Character != null && e.Character.IsHero).Sum(e => e.Number);

        public int TotalRegulars => TotalManCount - TotalHeroes;

        public List<TroopRosterElement> GetTroopRoster()
        {
            return _elements.ToList();
        }

        public TroopRosterElement GetElementCopyAtIndex(int index)
        {
            return _elements[index];
        }

        public int FindIndexOfTroop(CharacterObject character)
        {
            return _elements.FindIndex(e => e.Character == character);
        }

        public bool Contains(CharacterObject character)
        {
            return FindIndexOfTroop(character) >= 0;
        }

        public int GetTroopCount(CharacterObject troop)
        {
            int index = FindIndexOfTroop(troop);
            return index < 0 ? 0 : _elements[index].Number;
        }

        public int AddToCounts(CharacterObject character, int count, bool insertAtFront = false, int woundedCount = 0, int xpChange = 0, bool removeDepleted = true, int index = -1)
        {
            if (character == null)
            {
                return -1;
            }
            int at = FindIndexOfTroop(character);
            if (at < 0)
            {
                if (count <= 0 && woundedCount <= 0)
                {
                    return -1;
                }
                var element = new TroopRosterElement(character);
                if (insertAtFront)
                {
                    _elements.Insert(0, element);
                    at = 0;
                }
                else
                {
                    _elements.Add(element);
                    at = _elements.Count - 1;
                }
            }
            TroopRosterElement current = _elements[at];
            current.Number = Math.Max(0, current.Number + count);
            current.WoundedNumber = Math.Max(0, Math.Min(current.Number, current.WoundedNumber + woundedCount));
            current.Xp = Math.Max(0, current.Xp + xpChange);
            _elements[at] = current;
            if (removeDepleted && current.Number == 0)
            {
                _elements.RemoveAt(at);
                return -1;
            }
            return at;
        }

        public void Add(TroopRoster troopRoster)
        {
            foreach (TroopRosterElement element in troopRoster._elements)
            {
                AddToCounts(element.Character, element.Number, false, element.WoundedNumber, element.Xp);
            }
        }

        public void Add(IEnumerable<FlattenedTroopRosterElement> elements)
        {
            foreach (FlattenedTroopRosterElement element in elements)
            {
                AddToCounts(element.Troop, 1, false, element.IsWounded ? 1 : 0, element.Xp);
            }
        }

        public void RemoveTroop(CharacterObject troop, int numberToRemove = 1)
        {
            AddToCounts(troop, -numberToRemove);
        }

        public IEnumerable<TroopRosterElement> RemoveIf(Predicate<TroopRosterElement> match)
        {
            List<TroopRosterElement> removed = _elements.Where(e => match(e)).ToList();
            _elements.RemoveAll(match);
            return removed;
        }

        public void RemoveZeroCounts()
        {
            _elements.RemoveAll(e => e.Number <= 0);
        }

        public void Clear()
        {
            _elements.Clear();
        }

        public IEnumerator<TroopRosterElement> GetEnumerator()
        {
            return _elements.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public FlattenedTroopRoster ToFlattenedRoster()
        {
            var flattened = new FlattenedTroopRoster();
            foreach (TroopRosterElement element in _elements)
            {
                for (int i = 0; i < element.Number; i++)
                {
                    flattened.Add(element.Character, i < element.WoundedNumber);
                }
            }
            return flattened;
        }
    }
}
