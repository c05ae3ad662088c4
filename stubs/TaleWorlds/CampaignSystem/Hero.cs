// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class Hero : MBObjectBase
    {
        public enum CharacterStates
        {
            NotSpawned,
            Active,
            Fugitive,
            Prisoner,
            Released,
            Dead,
            Disabled,
            Traveling
        }

        private readonly Dictionary<SkillObject, int> _skills = new Dictionary<SkillObject, int>();
        private readonly Dictionary<Hero, int> _relations = new Dictionary<Hero, int>();
        private readonly HashSet<PerkObject> _perks = new HashSet<PerkObject>();
        private CharacterObject _characterObject;
        private TextObject _name;
        private TextObject _firstName;
        private CultureObject _culture;
        private Occupation? _occupation;
        private bool? _isFemale;
        private int? _level;
        private CampaignTime? _birthDay;
        private Equipment _battleEquipment;
        private Settlement _homeSettlement;

        public Hero()
        {
            HeroDeveloper = new HeroDeveloper(this);
            CampaignObjectManager.Current.AddHero(this);
        }

        public Hero(string stringId)
            : this()
        {
            StringId = stringId;
        }

        public static Hero MainHero => CharacterObject.PlayerCharacter?.HeroObject;

        public static Hero OneToOneConversationHero => CharacterObject.OneToOneConversationCharacter?.HeroObject;

        public static MBReadOnlyList<Hero> AllAliveHeroes => CampaignObjectManager.Current.AliveHeroes;

        public static MBReadOnlyList<Hero> DeadOrDisabledHeroes => CampaignObjectManager.Current.DeadOrDisabledHeroes;

        public static Hero Find(string stringId) => CampaignObjectManager.Current.AllHeroes.FirstOrDefault(h => h.StringId == stringId);

        public TextObject Name => _name ?? _characterObject?.BaseName ?? TextObject.Empty;

        public TextObject FirstName => _firstName ?? Name;

        public TextObject EncyclopediaLinkWithName => Name;

        public CharacterObject CharacterObject
        {
            get => _characterObject;
            set
            {
                _characterObject = value;
                if (value != null)
                {
                    value.HeroObject = this;
                }
            }
        }

        public CharacterObject Template { get; set; }

        public CharacterStates HeroState { get; private set; } = CharacterStates.Active;

        public bool IsAlive => HeroState != CharacterStates.Dead;

        public bool IsDead => HeroState == CharacterStates.Dead;

        public bool IsDisabled => HeroState == CharacterStates.Disabled;

        public bool IsActive => HeroState == CharacterStates.Active;

        public bool IsPrisoner => HeroState == CharacterStates.Prisoner;

        public bool IsFugitive => HeroState == CharacterStates.Fugitive;

        public Clan Clan { get; set; }

        public Clan CompanionOf { get; set; }

        public IFaction MapFaction => Clan?.MapFaction;

        public Banner ClanBanner => Clan?.Banner;

        public CultureObject Culture
        {
            get => _culture ?? _characterObject?.Culture;
            set => _culture = value;
        }

        public Occupation Occupation
        {
            get => _occupation ?? _characterObject?.Occupation ?? Occupation.NotAssigned;
            set => _occupation = value;
        }

        public bool IsWanderer => Occupation == Occupation.Wanderer;

        public bool IsLord => Occupation == Occupation.Lord;

        public bool IsNotable { get; set; }

        public bool IsFemale
        {
            get => _isFemale ?? _characterObject?.IsFemale ?? false;
            set => _isFemale = value;
        }

        public CampaignTime BirthDay => _birthDay ?? CampaignTime.Now - CampaignTime.Years(_characterObject?.BaseAge ?? 30f);

        public float Age => _birthDay.HasValue ? _birthDay.Value.ElapsedYearsUntilNow : _characterObject?.BaseAge ?? 30f;

        public bool IsChild => Age < 18f;

        public int Level
        {
            get => _level ?? _characterObject?.Level ?? 1;
            set => _level = value;
        }

        public int Gold { get; set; }

        public int HitPoints { get; set; } = 100;

        /// <summary>
        /// This is fixed at 100 in this stub. In the game the maximum comes from the hero's
        /// character and grows with skills and perks.
        /// </summary>
        public int MaxHitPoints => 100;

        public bool IsWounded => HitPoints <= 20;

        public Equipment BattleEquipment
        {
            get => _battleEquipment ?? _characterObject?.Equipment;
            set => _battleEquipment = value;
        }

        public Equipment CivilianEquipment { get; set; }

        public Hero Spouse { get; set; }

        public bool IsKnownToPlayer { get; set; }

        public bool HasMet { get; set; }

        public bool IsPlayerCompanion => CompanionOf != null && CompanionOf == Clan.PlayerClan;

        // The body ages with the hero.
        public BodyProperties BodyProperties
        {
            get { return new BodyProperties(Age, _bodyProperties.Weight, _bodyProperties.Build, _bodyProperties.Key); }
            set { _bodyProperties = value; }
        }

        private BodyProperties _bodyProperties;

        public CharacterObject[] VolunteerTypes { get; set; } = new CharacterObject[6];

        public MobileParty PartyBelongedTo { get; set; }

        public PartyBase PartyBelongedToAsPrisoner { get; set; }

        public Settlement CurrentSettlement { get; set; }

        // Set, or else the clan's first fortification, as the host derives a lord's home.
        public Settlement HomeSettlement
        {
            get => _homeSettlement ?? Clan?.Settlements.FirstOrDefault(s => s.IsFortification);
            set => _homeSettlement = value;
        }

        public bool IsPartyLeader => PartyBelongedTo != null && PartyBelongedTo.LeaderHero == this;

        public bool IsKingdomLeader => Clan?.Kingdom != null && Clan.Kingdom.Leader == this;

        public bool IsMinorFactionHero { get; set; }

        public HeroDeveloper HeroDeveloper { get; }

        public Vec3 GetPosition()
        {
            Vec2 position = PartyBelongedTo?.Position2D ?? CurrentSettlement?.GatePosition ?? HomeSettlement?.GatePosition ?? Vec2.Zero;
            return position.ToVec3();
        }

        public bool CanDie(KillCharacterAction.KillCharacterActionDetail causeOfDeath)
        {
            bool result = IsAlive;
            CampaignEvents.CanHeroDieEvent.Invoke(this, causeOfDeath, ref result);
            return result;
        }

        public void SetName(TextObject fullName, TextObject firstName)
        {
            _name = fullName;
            _firstName = firstName;
        }

        public void ChangeState(CharacterStates newState)
        {
            HeroState = newState;
        }

        public void SetBirthDay(CampaignTime birthday)
        {
            _birthDay = birthday;
        }

        public void SetSkillValue(SkillObject skill, int value)
        {
            _skills[skill] = value;
        }

        public int GetSkillValue(SkillObject skill)
        {
            return skill != null && _skills.TryGetValue(skill, out int value) ? value : 0;
        }

        public bool GetPerkValue(PerkObject perk)
        {
            return perk != null && _perks.Contains(perk);
        }

        public void SetPerkValue(PerkObject perk, bool value)
        {
            if (value)
            {
                _perks.Add(perk);
            }
            else
            {
                _perks.Remove(perk);
            }
        }

        public int GetRelation(Hero otherHero)
        {
            return otherHero != null && _relations.TryGetValue(otherHero, out int value) ? value : 0;
        }

        // Relations run from -100 to 100.
        public void SetPersonalRelation(Hero otherHero, int value)
        {
            value = System.Math.Max(-100, System.Math.Min(100, value));
            _relations[otherHero] = value;
            otherHero._relations[this] = value;
        }

        public float GetRelationWithPlayer()
        {
            return MainHero == null ? 0f : GetRelation(MainHero);
        }

        public void ChangeHeroGold(int changeAmount)
        {
            Gold += changeAmount;
        }

        public void Heal(int healAmount, bool addXp = false)
        {
            HitPoints = System.Math.Min(MaxHitPoints, HitPoints + healAmount);
        }

        // Whether the hero may marry is the marriage model's answer.
        public bool CanMarry()
        {
            return Campaign.Current.Models.MarriageModel.IsSuitableForMarriage(this);
        }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            CharacterObject = objectManager.GetObject<CharacterObject>(StringId) ?? objectManager.RegisterPresumedObject(new CharacterObject { StringId = StringId });
            Clan = objectManager.ReadObjectReferenceFromXml<Clan>("faction", node) ?? Clan;
            Spouse = objectManager.ReadObjectReferenceFromXml<Hero>("spouse", node) ?? Spouse;
            string text = node.Attributes?["text"]?.Value;
            if (text != null)
            {
                _name = new TextObject(text);
            }
            if (node.Attributes?["alive"]?.Value?.ToLowerInvariant() == "false")
            {
                HeroState = CharacterStates.Dead;
            }
        }

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
