// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public sealed class ItemModifierGroup : MBObjectBase
    {
        private readonly List<ItemModifier> _itemModifiers = new List<ItemModifier>();

        public MBReadOnlyList<ItemModifier> ItemModifiers => new MBReadOnlyList<ItemModifier>(_itemModifiers);

        public ItemModifier GetRandomItemModifierLootScoreBased()
        {
            return GetRandomWeighted(m => m.LootDropScore);
        }

        public ItemModifier GetRandomItemModifierProductionScoreBased()
        {
            return GetRandomWeighted(m => m.ProductionDropScore);
        }

        internal void AddItemModifier(ItemModifier modifier)
        {
            if (!_itemModifiers.Contains(modifier))
            {
                _itemModifiers.Add(modifier);
            }
        }

        private ItemModifier GetRandomWeighted(Func<ItemModifier, float> score)
        {
            float total = _itemModifiers.Sum(m => Math.Max(0f, score(m)));
            if (total <= 0f)
            {
                return null;
            }
            float pick = MBRandom.RandomFloat * total;
            foreach (ItemModifier modifier in _itemModifiers)
            {
                pick -= Math.Max(0f, score(modifier));
                if (pick <= 0f)
                {
                    return modifier;
                }
            }
            return _itemModifiers.Last();
        }
    }
}
