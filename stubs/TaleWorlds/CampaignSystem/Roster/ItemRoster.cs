// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Roster
{
    public class ItemRoster : IReadOnlyList<ItemRosterElement>
    {
        private static readonly Random Random = new Random();
        private readonly List<ItemRosterElement> _elements = new List<ItemRosterElement>();

        public int Count => _elements.Count;

        public ItemRosterElement this[int index] => _elements[index];

        public int NumberOfMounts => CountWhere(i => i.HasHorseComponent && i.HorseComponent.IsRideable);

        public int NumberOfPackAnimals => CountWhere(i => i.HasHorseComponent && !i.HorseComponent.IsRideable && i.Type != ItemObject.ItemTypeEnum.Animal);

        public int NumberOfLivestockAnimals => CountWhere(i => i.Type == ItemObject.ItemTypeEnum.Animal);

        public int AddToCounts(ItemObject item, int number)
        {
            return AddToCounts(new EquipmentElement(item), number);
        }

        public int AddToCounts(EquipmentElement rosterElement, int number)
        {
            if (rosterElement.Item == null || number == 0)
            {
                return -1;
            }
            int index = _elements.FindIndex(e => e.EquipmentElement.Item == rosterElement.Item && e.EquipmentElement.ItemModifier == rosterElement.ItemModifier);
            int amount = (index >= 0 ? _elements[index].Amount : 0) + number;
            if (amount <= 0)
            {
                if (index >= 0)
                {
                    _elements.RemoveAt(index);
                }
                return -1;
            }
            var element = new ItemRosterElement(rosterElement, amount);
            if (index >= 0)
            {
                _elements[index] = element;
                return index;
            }
            _elements.Add(element);
            return _elements.Count - 1;
        }

        public void Add(ItemRosterElement itemRosterElement)
        {
            AddToCounts(itemRosterElement.EquipmentElement, itemRosterElement.Amount);
        }

        public void Remove(ItemRosterElement itemRosterElement)
        {
            AddToCounts(itemRosterElement.EquipmentElement, -itemRosterElement.Amount);
        }

        public int GetItemNumber(ItemObject item)
        {
            return _elements.Where(e => e.EquipmentElement.Item == item).Sum(e => e.Amount);
        }

        public ItemRosterElement GetRandomElementWithPredicate(Func<ItemRosterElement, bool> predicate)
        {
            List<ItemRosterElement> matches = _elements.Where(predicate).ToList();
            return matches.Count == 0 ? default(ItemRosterElement) : matches[Random.Next(matches.Count)];
        }

        public IEnumerator<ItemRosterElement> GetEnumerator()
        {
            return _elements.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private int CountWhere(Func<ItemObject, bool> predicate)
        {
            return _elements.Where(e => e.EquipmentElement.Item != null && predicate(e.EquipmentElement.Item)).Sum(e => e.Amount);
        }
    }
}
