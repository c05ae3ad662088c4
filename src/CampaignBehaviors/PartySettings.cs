/*
 * Holds a party's setup. PartyCompositionObject keeps one float weight for each of four formation
 * classes, which can be scaled, read or written by FormationClass, and copied. PartySettings ties
 * a troop list and one composition to either a Hero or a Settlement. Clone gives a new owner its
 * own copy of the composition but the same troop list instance.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace ROT.CampaignBehaviors
{
    public class PartyCompositionObject
    {
        public float Infantry { get; set; }
        public float Ranged { get; set; }
        public float Cavalry { get; set; }
        public float HorseArcher { get; set; }


        public PartyCompositionObject(float infantry, float ranged, float cavalry, float horseArcher)
        {
            this.Infantry = infantry;
            this.Ranged = ranged;
            this.Cavalry = cavalry;
            this.HorseArcher = horseArcher;
        }

        public PartyCompositionObject()
        {
            this.Infantry = 0f;
            this.Ranged = 0f;
            this.Cavalry = 0f;
            this.HorseArcher = 0f;
        }

        /// <summary>
        /// Multiplies all four weights in place by one factor, so (10, 4, 2, 0) scaled by 0.5
        /// becomes (5, 2, 1, 0).
        /// </summary>
        public void Scale(float scalar)
        {
            this.Infantry *= scalar;
            this.Ranged *= scalar;
            this.Cavalry *= scalar;
            this.HorseArcher *= scalar;
        }
        
        /// <summary>
        /// Only these four FormationClass values map to a property; any other class reads as 0, and
        /// writing to it changes nothing.
        /// </summary>
        public float this[FormationClass i]
        {
            get  // Getter
            {
                return i switch
                {
                    FormationClass.Infantry => this.Infantry,
                    FormationClass.Ranged => this.Ranged,
                    FormationClass.Cavalry => this.Cavalry,
                    FormationClass.HorseArcher => this.HorseArcher,
                    _ => 0f
                };
            }
            set  // Setter
            {
                switch (i)
                {
                    case FormationClass.Infantry:
                        this.Infantry = value;
                        break;
                    case FormationClass.Ranged:
                        this.Ranged = value;
                        break;
                    case FormationClass.Cavalry:
                        this.Cavalry = value;
                        break;
                    case FormationClass.HorseArcher:
                        this.HorseArcher = value;
                        break;
                }
            }
        }

        /// <summary>
        /// The copy is a separate object, so scaling it leaves this one unchanged.
        /// </summary>
        public PartyCompositionObject Clone()
        {
            return new PartyCompositionObject(this.Infantry, this.Ranged, this.Cavalry, this.HorseArcher);
        }
    }

    public class PartySettings
    {
        public Hero Hero { get; private set; }
        public List<CharacterObject> PartyTemplate { get; set; }
        public PartyCompositionObject Composition { get; set; }

        public Settlement Settlement { get; private set; }

        public PartySettings(Hero hero)
        {
            this.Hero = hero;
            this.PartyTemplate = new List<CharacterObject>();
            this.Composition = new PartyCompositionObject(0, 0, 0, 0);
        }
        
        
        /// <summary>
        /// Settlement-owned settings; Hero stays null.
        /// </summary>
        public PartySettings(Settlement settlement)
        {
            this.Settlement = settlement;
            this.PartyTemplate = new List<CharacterObject>();
            this.Composition = new PartyCompositionObject(0,0,0,0);
        }

        /// <summary>
        /// Only one owner is set: a non-null hero wins and the settlement argument is ignored, and
        /// if both are null, neither is set. PartyTemplate is the source's own List reference, so
        /// edits to one show in both, while Composition is a fresh copy.
        /// </summary>
        private PartySettings(PartySettings cloneFrom, Hero hero, Settlement settlement)
        {
            if (hero != null) this.Hero = hero;
            else this.Settlement = settlement;
            this.PartyTemplate = cloneFrom.PartyTemplate;
            this.Composition = cloneFrom.Composition.Clone();
        }

        internal PartySettings Clone(Hero hero, Settlement settlement = null) => new PartySettings(this, hero, settlement);

    }
}
