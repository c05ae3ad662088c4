/*
 * Makes sure every Wanderer character template whose StringId starts with "ROTwanderer" exists as
 * a hero. The check runs when a new game is created and on every daily tick. SpawnHero skips any
 * template already used by a living, dead or disabled hero, so each template yields at most one
 * hero and a dead one is not replaced. This also leaves SyncData nothing to store. A new hero is
 * placed in a random town of its culture, or in any town if none shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using Helpers;
using TaleWorlds.Library;
using TaleWorlds.LinQuick;
using TaleWorlds.CampaignSystem.Roster;

namespace ROT.CampaignBehaviors
{
    internal class ROTSpawnUniqueWanderers : CampaignBehaviorBase
    {
        public static readonly ROTSpawnUniqueWanderers Instance = new ROTSpawnUniqueWanderers();

        /// <summary>
        /// Includes dead and disabled heroes, so the spawn check also counts heroes that are no
        /// longer alive.
        /// </summary>
        private IEnumerable<Hero> AllHeroes => Hero.AllAliveHeroes.Concat(Hero.DeadOrDisabledHeroes);

        /// <summary>
        /// Prefix that marks which wanderer templates this behavior spawns.
        /// </summary>
        internal const string ROT_WANDERER_ID_SUBSTRING = "ROTwanderer";
        /// <summary>
        /// Rebuilt on every SpawnHeroes call from all characters, so templates added later are
        /// picked up on the next day.
        /// </summary>
        private List<CharacterObject> ROTCharacters;

        public override void RegisterEvents()
        {
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, OnNewGameCreated);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
        }
        public override void SyncData(IDataStore dataStore)
        {

        }

        private void OnDailyTick()
        {
            SpawnHeroes();
        }

        private void OnNewGameCreated(CampaignGameStarter campaignGameStarter)
        {
            SpawnHeroes();
        }

        private void SpawnHeroes()
        {
            ROTCharacters = CharacterObject.All.Where(character => character.Occupation == Occupation.Wanderer && character.StringId.StartsWith(ROT_WANDERER_ID_SUBSTRING)).ToList();

            foreach (CharacterObject character in ROTCharacters)
            {
                SpawnHero(character);
            }
        }

        private void SpawnHero(CharacterObject character)
        {
            // Any existing hero made from this template, alive or not, blocks a second spawn.
            if (AllHeroes.AnyQ(hero => hero.Template != null && hero.Template.StringId.Equals(character.StringId)))
            {
                return;
            }

            // When no town shares the template's culture, the null-conditional chain falls back to
            // a random town of any culture.
            Settlement settlement = Town.AllTowns.GetRandomElementWithPredicate(town => town?.Culture == character?.Culture)?.Settlement ?? Town.AllTowns.GetRandomElement().Settlement;

            if (settlement != null)
            {
                // The hero is created with the template's age and the chosen settlement as its
                // birthplace.
                Hero h = HeroCreator.CreateSpecialHero(character, settlement, null, null, (int)character.Age);

                // Sets the hero to Active and moves them into the settlement, where they can be
                // found.
                h.ChangeState(Hero.CharacterStates.Active);
                EnterSettlementAction.ApplyForCharacterOnly(h, settlement);
            }

        }

        /// <summary>
        /// Gives each equipped item the companion modifier for its kind. Armor is checked first,
        /// then horses, then weapons, so an item with several components gets the armor modifier.
        /// Empty slots and items with none of the three components are left as they are.
        /// </summary>
        private void AdjustEquipmentImp(Equipment equipment)
        {
            ItemModifier armorWanderers = Campaign.Current.ObjectManager.GetObject<ItemModifier>("companion_armor");
            ItemModifier weaponWanderers = Campaign.Current.ObjectManager.GetObject<ItemModifier>("companion_weapon");
            ItemModifier horseWanderers = Campaign.Current.ObjectManager.GetObject<ItemModifier>("companion_horse");


            // Walks every slot from the first weapon slot up to NumEquipmentSetSlots, which
            // excludes that end value.
            for (EquipmentIndex i = EquipmentIndex.WeaponItemBeginSlot; i < EquipmentIndex.NumEquipmentSetSlots; ++i)
            {
                EquipmentElement element = equipment[i];
                if (element.Item != null)
                {
                    if (element.Item.ArmorComponent != null)
                    {
                        equipment[i] = new EquipmentElement(element.Item, armorWanderers);

                    }
                    else if (element.Item.HorseComponent != null)
                    {
                        equipment[i] = new EquipmentElement(element.Item, horseWanderers);

                    }
                    else if (element.Item.WeaponComponent != null)
                    {
                        equipment[i] = new EquipmentElement(element.Item, weaponWanderers);

                    }
                }

            }
        }
    }
}
