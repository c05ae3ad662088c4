/*
 * Defines the mod's settings as one global MCM settings class. MCM builds a menu entry from each
 * attributed property and saves the values under the given Id in the "json2" format. Other code
 * reads the current values through the instance that the AttributeGlobalSettings<ROTSettingsMCM>
 * base class provides. Within the menu, each property's group path, GroupOrder and Order decide
 * where it appears. The initializer on each property is the default value used until the player
 * changes it. One property is a button rather than a value, and it opens the storyline wars popup.
 */
using MCM.Abstractions.Attributes;
using MCM.Abstractions.Attributes.v2;
using MCM.Abstractions.Base.Global;
using MCM.Common;
using System;

#nullable enable
namespace ROT
{
    /// <summary>
    /// Passing the class itself as the generic argument lets the base class expose a single static
    /// instance of this exact type. Every setting below is an auto-property, so reading it returns
    /// whatever MCM last loaded or the player last set.
    /// </summary>
    internal sealed class ROTSettingsMCM : AttributeGlobalSettings<ROTSettingsMCM>
    {
        /// <summary>
        /// MCM uses this Id to store and find saved values, so renaming it makes MCM treat these as
        /// new settings, and the values saved under the old Id are not read.
        /// </summary>
        public override string Id => "RealmOfThrones_v1";
        /// <summary>
        /// The mod's display name in the MCM menu.
        /// </summary>
        public override string DisplayName => "Realm Of Thrones";
        /// <summary>
        /// The folder name MCM uses for this mod's settings file.
        /// </summary>
        public override string FolderName => "RealmOfThrones";
        /// <summary>
        /// Sets the storage format MCM uses when it writes and reads this class's values.
        /// </summary>
        public override string FormatType => "json2";

        /// <summary>
        /// Each label and hint is written as "{=key}text", Bannerlord's localized text form. The
        /// visible text is used when no translation exists for the key. RequireRestart = true means
        /// a change here only takes effect after the game restarts.
        /// </summary>
        [SettingPropertyBool("{=ROTBTU48Mftyu}ROT Events",
            RequireRestart = true,
            HintText = "{=ROTkkUMBscv}Disable to remove all events from ROT. This is designed to be disabled once and permanently. This can only be done before you start a campaign, not during.",
            Order = 0), SettingPropertyGroup("{=ROTycr1RVfhk}General Settings", GroupOrder = 0)]


        public bool Events { get; set; } = true;
        /// <summary>
        /// The dropdown is built from three labels, and the trailing 0 selects the first entry,
        /// "ROT Music", by default. Reordering the array changes which track set index 0 names.
        /// </summary>
        [SettingPropertyDropdown("{=ROTU5yzO4hR}Music Tracks",
            RequireRestart = true,
            HintText = "{=ROTws7BXWLI}ROT Music includes tracks you may not be able to use on Youtube. If streaming, use the Royalty Free option.",
            Order = 1)]
        [SettingPropertyGroup("{=ROTycr1RVfhk}General Settings", GroupOrder = 0)]

        public Dropdown<string> ROTMusicTracks { get; set; } = new Dropdown<string>(new[]
        {
            "ROT Music",
            "ROT Music (Royalty Free)",
            "Native Bannerlord Music"
        }, 0);


        /// <summary>
        /// RequireRestart = false, so toggling this in a running game takes effect without a
        /// restart. Order 2 places it third within General Settings, after Events (0) and the music
        /// dropdown (1).
        /// </summary>
        [SettingPropertyBool("{=ROTBTU48Mfgh}Debuffed Militias for Single Settlement Kingdoms",
            RequireRestart = false,
            HintText = "{=ROTkkUMBzxc}Removes militias from Driftwood Hall, Lotus Bay and Efequeveron for an easier chance to obtain a settlement on your own",
            Order = 2), SettingPropertyGroup("{=ROTycr1RVfhk}General Settings", GroupOrder = 0)]


        public bool debuffedMilitias { get; set; } = true;


        /// <summary>
        /// This needs a restart, like Events and the music dropdown. It sits at Order 3 in the
        /// General Settings group.
        /// </summary>
        [SettingPropertyBool("{=ROTlz9VVdcf}Naval Combat",
            RequireRestart = true,
            HintText = "{=ROTgQuQB5k1}Enable ROT's Naval Combat feature!",
            Order = 3), SettingPropertyGroup("{=ROTycr1RVfhk}General Settings", GroupOrder = 0)]


        public bool NavalCombat { get; set; } = true;
        /// <summary>
        /// This is the last entry of the top General Settings group, at Order 4. It is off-restart,
        /// so it can be changed mid-game.
        /// </summary>
        [SettingPropertyBool("{=ROTaAyfDiHz}Player Plate Armor Encumbrance",
            RequireRestart = false,
            HintText = "{=ROTyVSO1DKi}Plate encumbrance affects swing speed, thrust speed, and movement speed. Armor slots taken into account are body armor, shoulder/cape armor, and boots/foot armor. Encumbrances apply to NPCs regardless and are there for balance.",
            Order = 4), SettingPropertyGroup("{=ROTycr1RVfhk}General Settings", GroupOrder = 0)]


        public bool PlayerPlateEncumbrance { get; set; } = true;


        /// <summary>
        /// The slash in the group path makes "Mod Compatibility" a nested subgroup of General
        /// Settings. Order 0 here counts from zero again inside that subgroup, so it does not clash
        /// with Events. The default is false.
        /// </summary>
        [SettingPropertyBool("{=ROTtnrB6pXR}RBM Integration",
            RequireRestart = true,
            HintText = "{=ROThFWENoJN}Adjusts item stats and equipment loadouts to be usable with RBM. Only affects items and troops added by ROT. Does not change anything unless the RBM mod is loaded.",
            Order = 0)]
        [SettingPropertyGroup("{=ROTycr1RVfhk}General Settings/{=ROTf6vJc7cwB}Mod Compatibility", GroupOrder = 0)]

        public bool RBMIntegration { get; set; } = false;

        /// <summary>
        /// The group path nests two levels deep (General Settings, then Mod Compatibility, then My
        /// Little Warband), giving this option its own subgroup. The default is false.
        /// </summary>
        [SettingPropertyBool("{=ROTNrT5qSiq1}Allow Custom Kingdom Party Troops",
            RequireRestart = false,
            HintText = "{=ROTsLDZlJeFp}Allow My Little Warband to use custom kingdom party troops. Only affects kingdoms you rule.",
            Order = 0)]
        [SettingPropertyGroup("{=ROTycr1RVfhk}General Settings/{=ROTf6vJc7cwB}Mod Compatibility/{=ROTsk8pl0srb}My Little Warband", GroupOrder = 0)]


        public bool MyLittleWarbandAllowCustomKingdomPartyTroops { get; set; } = false;

        /// <summary>
        /// Custom War Mechanics is the second top-level group, at GroupOrder 1. Its entries use
        /// Order 1 to 4, and nothing uses Order 0.
        /// </summary>
        [SettingPropertyBool("{=ROTdSeV3Pjt1}Kings Protect Night's Watch",
            RequireRestart = false,
            HintText = "{=ROTvm4bYU9LW}The kings of Westeros will declare war on anyone who declares war on the Night's Watch",
            Order = 1), SettingPropertyGroup("{=ROTBTU48M66x}Custom War Mechanics", GroupOrder = 1)]


        public bool KingsProtectNightsWatch { get; set; } = true;

        /// <summary>
        /// This shares the Custom War Mechanics group string exactly with its neighbours. That
        /// exact match is what keeps the four entries together in one group.
        /// </summary>
        [SettingPropertyBool("{=ROTETF75TkfJ}Night's Watch May Not War",
            RequireRestart = false,
            HintText = "{=ROTvBYixOxnF}The Night's Watch may not get involved in wars with anyone except the Free Folk",
            Order = 2), SettingPropertyGroup("{=ROTBTU48M66x}Custom War Mechanics", GroupOrder = 1)]


        public bool NightsWatchMayNotWar { get; set; } = true;

        /// <summary>
        /// It mirrors NightsWatchMayNotWar: both default to true and take effect without a restart.
        /// </summary>
        [SettingPropertyBool("{=ROT6BucvJqsr}Free Folk May Not War",
            RequireRestart = false,
            HintText = "{=ROT4o5f2BhSw}The Free Folk may not get involved in wars with anyone except the Night's Watch",
            Order = 3), SettingPropertyGroup("{=ROTBTU48M66x}Custom War Mechanics", GroupOrder = 1)]


        public bool FreeFolkMayNotWar { get; set; } = true;

        /// <summary>
        /// A button setting holds an Action instead of a value, and Content is the text on the
        /// button. It is typed Action? because of the nullable context enabled above.
        /// </summary>
        [SettingPropertyButton("{=ROTlIKuHPSO}Storyline Wars",
            HintText = "{=ROTp0ZyaSKr}View and edit wars related to the Game of Thrones storyline.",
            Content = "{=ROTogrlFOFG}Edit",
            Order = 4), SettingPropertyGroup("{=ROTBTU48M66x}Custom War Mechanics", GroupOrder = 1)]

        public Action? EditStorylineWars { get; set; } = () =>
        {
            // The null-conditional call means a click does nothing when StorylinePopupManager is
            // null, rather than throwing. The lambda looks the manager up each time it runs, not
            // when the settings object is created.
            SubModule.StorylinePopupManager?.ShowStorylineWarsPopup();
        };

        /// <summary>
        /// IsToggle = true makes this bool the on/off switch of the Duels group itself, so it
        /// carries no Order. Duels is the third top-level group, at GroupOrder 3, and no group uses
        /// GroupOrder 2.
        /// </summary>
        [SettingPropertyBool("{=ROT9u8IimYXg}Duels", RequireRestart = true, IsToggle = true, HintText = "{=ROT1jyk8iuCR}Toggle dueling other lords and ladies."), SettingPropertyGroup("{=ROT9u8IimYXg}Duels", GroupOrder = 3)]
        public bool Duels { get; set; } = true;
        /// <summary>
        /// The slider allows 0 to 6 with a default of 2. For example, a tier-3 clan with the
        /// default 2 matches the hint's rule for lords of tier 1 through 5.
        /// </summary>
        [SettingPropertyInteger("{=ROTN98ykeXsg}Allowable Clan Tier Difference", 0, 6, RequireRestart = false, HintText = "{=ROTAeInh6vkO}Maximum difference between your clan tier and the lord you wish to duel.", Order = 1), SettingPropertyGroup("{=ROT9u8IimYXg}Duels", GroupOrder = 3)]
        public int AllowableClanTierDifference { get; set; } = 2;
        /// <summary>
        /// This is the group toggle for Ravens, at GroupOrder 4. Like Duels, it needs a restart,
        /// while the options inside the group do not.
        /// </summary>
        [SettingPropertyBool("{=ROToWFdjGG5a}Ravens", RequireRestart = true, IsToggle = true, HintText = "{=ROTj2GWRKTVV}Enables sending ravens to other lords and ladies. You may wish to disable ravens if you have another mod with a similar feature like Telepathy or Diplomacy."), SettingPropertyGroup("{=ROToWFdjGG5a}Ravens", GroupOrder = 4)]
        public bool Ravens { get; set; } = true;
        /// <summary>
        /// This is the first option inside the Ravens group, at Order 0.
        /// </summary>
        [SettingPropertyBool("{=ROT2zv6doHP3}Enable Raven Accidents", RequireRestart = false, HintText = "{=ROTtiK1FpYjD}If enabled, adds a small chance of failure for Ravens. The longer the flight, the higher the chance of an accident.", Order = 0), SettingPropertyGroup("{=ROToWFdjGG5a}Ravens", GroupOrder = 4)]
        public bool EnableRavenAccidents { get; set; } = true;
        /// <summary>
        /// The property name is spelled EnableRavenRestictions. Any code that reads this setting
        /// must use that exact name.
        /// </summary>
        [SettingPropertyBool("{=ROTHPHghclbb}Restrict Sending Ravens", RequireRestart = false, HintText = "{=ROTshjqBQgXe}If enabled, you can only send a raven to people you have met or at least likely to know of. Otherwise, you can send a raven to a person regardless your knowledge of addressee.", Order = 1), SettingPropertyGroup("{=ROToWFdjGG5a}Ravens", GroupOrder = 4)]
        public bool EnableRavenRestictions { get; set; } = true;
        /// <summary>
        /// The range is 0 to 10 days with a default of 3, and 0 is an allowed value. Order 10 and
        /// the next setting's Order 11 only need to sort after 0 and 1, so the gap between them has
        /// no effect.
        /// </summary>
        [SettingPropertyInteger("{=ROTwwykmcQmJ}Flight Time in Days", 0, 10, RequireRestart = false, HintText = "{=ROTP5gepUrvp}The maximum amount of time (in days) it could take the raven to reach the addressee. Directly affects the flight speed of the raven.", Order = 10), SettingPropertyGroup("{=ROToWFdjGG5a}Ravens", GroupOrder = 4)]
        public int RavenFlightTime { get; set; } = 3;
        /// <summary>
        /// The gold cost is an integer from 0 to 10000, with a default of 100. A value of 0 makes
        /// sending a raven free.
        /// </summary>
        [SettingPropertyInteger("{=ROTryRvN4Uej}Send Raven Gold Cost", 0, 10000, RequireRestart = false, HintText = "{=ROTNawHyXbfN}Gold cost for sending a raven to another character.", Order = 11), SettingPropertyGroup("{=ROToWFdjGG5a}Ravens", GroupOrder = 4)]
        public int SendRavenGoldCost { get; set; } = 100;

        /// <summary>
        /// Dragons is the fifth top-level group, at GroupOrder 5. The scaling runs from 1 to 5000
        /// with a default of 2000, and the lower bound of 1 keeps 0 out of range.
        /// </summary>
        [SettingPropertyInteger("{=ROTPfVSY6qQM}Dragon Damage Scaling", 1, 5000, RequireRestart = false, HintText = "{=ROTdxCqGXtOz}Scales both dragon fire damage and charge damage. Note that charge damage may not always be the full amount.", Order = 1), SettingPropertyGroup("{=ROTIZ3CtjGBL}Dragons", GroupOrder = 5)]
        public int DragonDamageScaling { get; set; } = 2000;
        /// <summary>
        /// FloatingInteger stores a float but shows it with the "#0%" format. The stored 0..1 range
        /// therefore displays as 0% to 100%, and the default 0 shows as 0%.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTaxT3nU6wz}Lethal Dragon Damage", 0f, 1f, "#0%", RequireRestart = false, HintText = "{=ROTRHXZeuj8B}Percentage chance for dragon damage to be lethal.", Order = 2), SettingPropertyGroup("{=ROTIZ3CtjGBL}Dragons", GroupOrder = 5)]
        public float LethalDragonDamage { get; set; } = 0;
        /// <summary>
        /// The default is false. This can be changed without a restart.
        /// </summary>
        [SettingPropertyBool("{=ROTE13TgrCfl}Friendly Fire", RequireRestart = false, HintText = "{=ROTwGuyQ9Pue}Friendly fire. Literally.", Order = 3), SettingPropertyGroup("{=ROTIZ3CtjGBL}Dragons", GroupOrder = 5)]
        public bool FriendlyFire { get; set; } = false;
        /// <summary>
        /// Hit points run from 1 to 20000 with a default of 5000. The hint says a change made
        /// during a battle takes effect from the next battle.
        /// </summary>
        [SettingPropertyInteger("{=ROT51ixQtk6T}Dragon Health", 1, 20000, RequireRestart = false, HintText = "{=ROTI0dBoT6AN}Max hit points for dragons. If changed during combat, this option will take effect at the start of the next battle.", Order = 4), SettingPropertyGroup("{=ROTIZ3CtjGBL}Dragons", GroupOrder = 5)]
        public int DragonHealth { get; set; } = 5000;
        /// <summary>
        /// This is the last entry in the Dragons group, at Order 5. The default is true.
        /// </summary>
        [SettingPropertyBool("{=ROTEKC3zHAx}Dany's Music", RequireRestart = false, HintText = "{=ROTzKY5icdH}Play Dany's music the first time you breathe fire on each mission.", Order = 5), SettingPropertyGroup("{=ROTIZ3CtjGBL}Dragons", GroupOrder = 5)]
        public bool DanysMusic { get; set; } = true;

        /// <summary>
        /// Enlistment is GroupOrder 6. Its top-level entries use Order 0 and 1, and its subgroups
        /// below are ordered by their own GroupOrder from 0 to 3. The threshold runs from 0 to 100
        /// with a default of 10.
        /// </summary>
        [SettingPropertyInteger("{=ROTiH58DzVA}Minimum Enemy Party Size", 0, 100, RequireRestart = false, HintText = "{=ROTd4bBusvj}Simulate battles where the enemy troop count is below this threshold.", Order = 0), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment", GroupOrder = 6)]
        public int MinimumEnemyPartySize { get; set; } = 10;
        /// <summary>
        /// This is a plain bool at Order 1 directly under Enlistment, not inside one of its
        /// subgroups.
        /// </summary>
        [SettingPropertyBool("{=ROTFS5v8SMJ}Formation Order Callouts", RequireRestart = false, HintText = "{=ROTKfSCCs0d}Your party leader will callout orders to your formation.", Order = 1), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment", GroupOrder = 6)]
        public bool FormationOrderCallouts { get; set; } = true;
        /// <summary>
        /// The "#0.00" format shows the float with two decimals, so the default 1 displays as 1.00,
        /// within the range 0 to 5.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTZumbW5VO}Renown Per Battle", 0f, 5f, "#0.00", RequireRestart = false, HintText = "{=ROTNNegBlVC}Renown awarded for each enlisted battle.", Order = 0), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTEphatler}Battle Rewards", GroupOrder = 0)]
        public float RenownPerBattle { get; set; } = 1;
        /// <summary>
        /// X runs from 1 to 20 with a default of 2. With the default, four unsimulated battles
        /// would give 2 relation, following the hint's rule.
        /// </summary>
        [SettingPropertyInteger("{=ROTskrfOgGj}Relation Every X Battles", 1, 20, RequireRestart = false, HintText = "{=ROTghw4tkEy}Gain 1 relation with your enlisted party leader every X number of battles. Note: Simulated battles don't count.", Order = 1), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTEphatler}Battle Rewards", GroupOrder = 0)]
        public int RelationPerXBattles { get; set; } = 2;
        /// <summary>
        /// The value is stored as a fraction and shown as a percent. The default 0.15f displays as
        /// 15%, and the maximum 1 displays as 100%.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTDWGtvyve}Crafting Stamina Per Battle", 0f, 1f, "#0%", RequireRestart = false, HintText = "{=ROTiB0vB9m1}How much crafting stamina you get per battle. Simulated battles don't count.", Order = 2), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTEphatler}Battle Rewards", GroupOrder = 0)]
        public float CraftingStaminaPerBattle { get; set; } = 0.15f;
        /// <summary>
        /// Cooldowns is the second Enlistment subgroup, at GroupOrder 1. The range is 0 to 20 days
        /// with a default of 5, and 0 means no wait.
        /// </summary>
        [SettingPropertyInteger("{=ROTgaUfeHNQ}Party Role Change Cooldown", 0, 20, RequireRestart = false, HintText = "{=ROTbVsoBkb1}Days before you can change your party role again.", Order = 0), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTD1lMmRxJ}Cooldowns", GroupOrder = 1)]
        public int PartyRoleChangeCoolDown { get; set; } = 5;
        /// <summary>
        /// The range is 0 to 100 days with a default of 7.
        /// </summary>
        [SettingPropertyInteger("{=ROTWnWLpKdN}Enlist With Enemies Cooldown", 0, 100, RequireRestart = false, HintText = "{=ROTYNRMdEk0}Cooldown in days before you can enlist with an enemy you've fought against while enlisted.", Order = 1), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTD1lMmRxJ}Cooldowns", GroupOrder = 1)]
        public int EnlistWithEnemiesCooldown { get; set; } = 7;
        /// <summary>
        /// Because of the "#0%" format, the default 2.5f shows as 250%, and the range 0 to 5 spans
        /// 0% to 500%. The property is named GlobalXPBonus, while its label calls it a multiplier.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTMWDVa86D}Global XP Multiplier", 0f, 5f, "#0%", RequireRestart = false, HintText = "{=ROTOyN64iq4}Applied to all XP while enlisted.", Order = 0), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTzCxnaDvd}Difficulty", GroupOrder = 2)]
        public float GlobalXPBonus { get; set; } = 2.5f;
        /// <summary>
        /// This is the only setting with a negative range, running from -25 to 25. Its default is
        /// -7, which is below zero.
        /// </summary>
        [SettingPropertyInteger("{=ROT7RKlfkjY}Gear Level Offset", -25, 25, RequireRestart = false, HintText = "{=ROTuIk4O1Dn}Changes what level you get access to gear upgrades.", Order = 1), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTzCxnaDvd}Difficulty", GroupOrder = 2)]
        public int GearLevelOffset { get; set; } = -7;
        /// <summary>
        /// The default is false, so leaving a lord's party costs no relation unless the player
        /// turns this on.
        /// </summary>
        [SettingPropertyBool("{=ROTh8ViNPa8}Relationship Penalties For Leaving", RequireRestart = false, HintText = "{=ROTdT4BvXKs}Lose relationship with lords for leaving their parties.", Order = 2), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTzCxnaDvd}Difficulty", GroupOrder = 2)]
        public bool RelationshipPenaltiesForLeaving { get; set; } = false;
        /// <summary>
        /// The default is true. It sits at Order 3 in the Difficulty subgroup.
        /// </summary>
        [SettingPropertyBool("{=ROTszlG9n8u}Relationship Requirements", RequireRestart = false, HintText = "{=ROTHI2xKaZF}Require minimum rep for commanding formations and having party roles.", Order = 3), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTzCxnaDvd}Difficulty", GroupOrder = 2)]
        public bool RelationshipRequirements { get; set; } = true;
        /// <summary>
        /// The default is false. The hint describes turning this on as bringing back unlimited
        /// repurchases of the same gear piece.
        /// </summary>
        [SettingPropertyBool("{=ROTgvDeVSwA}Allow Multiple Repurchases of Gear", RequireRestart = false, HintText = "{=ROTgMl29YMS}Enlistment has previously allowed unlimited purchases of the same gear piece from your lord. This can be exploited to make lots of money. This has been fixed but if you like it the old way, check this.", Order = 4), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTzCxnaDvd}Difficulty", GroupOrder = 2)]
        public bool AllowMultipleRepurchasesofGear { get; set; } = false;
        /// <summary>
        /// The range 0.1f to 3f displays as 10% to 300%, and the default 1 shows as 100%. Because
        /// the lower bound is 0.1f, the requirements can be scaled down but not to zero.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTyUnd1cNe}Quest Requirements", 0.1f, 3f, "#0%", RequireRestart = false, HintText = "{=ROTSEewxXqE}Scale the requirements for completing the quests to join kingdoms up or down. Quest requirements will update within one in-game hour", Order = 5), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTzCxnaDvd}Difficulty", GroupOrder = 2)]
        public float EnlistmentQuestRequirements { get; set; } = 1;
        /// <summary>
        /// IsToggle makes this bool the switch for the Formation Marker subgroup. The bob, height,
        /// size and colour settings appear under this switch.
        /// </summary>
        [SettingPropertyBool("{=ROTHOAQiwLy}Formation Marker", HintText = "{=ROTiQGqKICQ}Place a marker over the formation you are assigned to.", RequireRestart = false, IsToggle = true), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTHOAQiwLy}Formation Marker", GroupOrder = 3)]
        public bool FormationMarker { get; set; } = true;
        /// <summary>
        /// The default is true. It sits at Order 1 in the Formation Marker subgroup.
        /// </summary>
        [SettingPropertyBool("{=ROTmTpL9EGy}Marker Bob", HintText = "{=ROTHUzaLiZR}Whether or not the marker bobs up and down.", RequireRestart = false, Order = 1), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTHOAQiwLy}Formation Marker", GroupOrder = 3)]
        public bool MarkerBob { get; set; } = true;
        /// <summary>
        /// The height runs from 2 to 20, shown with two decimals, and the default 10 displays as
        /// 10.00.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTVG1hzTtn}Marker Height", 2f, 20f, "#0.00", HintText = "{=ROTmj6xlhuf}How high off the ground the marker is.", RequireRestart = false, Order = 2), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTHOAQiwLy}Formation Marker", GroupOrder = 3)]
        public float MarkerHeight { get; set; } = 10;
        /// <summary>
        /// The size is an integer from 1 to 4, with a default of 2.
        /// </summary>
        [SettingPropertyInteger("{=ROT0eBQnKo8}Marker Size", 1, 4, HintText = "{=!}", RequireRestart = false, Order = 3), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTHOAQiwLy}Formation Marker", GroupOrder = 3)]
        public int MarkerSize { get; set; } = 2;
        /// <summary>
        /// This is free text with no format check at this level. The empty default is the "blank"
        /// case that the hint says falls back to white.
        /// </summary>
        [SettingPropertyText("{=ROTJNtnKdyo}Marker Color", HintText = "{=ROT30Kr5s2H}Hex code of your choice. If you don't put in a hex code it won't work. Leave blank for white", RequireRestart = false, Order = 4), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTHOAQiwLy}Formation Marker", GroupOrder = 3)]
        public string MarkerColor { get; set; } = string.Empty;
        /// <summary>
        /// It has the same rules as MarkerColor and reuses the same hint key, so both show the same
        /// hint text.
        /// </summary>
        [SettingPropertyText("{=ROTweh0mmmN}Marker Border Color", HintText = "{=ROT30Kr5s2H}Hex code of your choice. If you don't put in a hex code it won't work. Leave blank for white", RequireRestart = false, Order = 5), SettingPropertyGroup("{=ROT9sB3OuqZ}Enlistment/{=ROTHOAQiwLy}Formation Marker", GroupOrder = 3)]
        public string MarkerBorderColor { get; set; } = string.Empty;

        /// <summary>
        /// The Others is the last top-level group, at GroupOrder 7. None of its settings require a
        /// restart.
        /// </summary>
        [SettingPropertyBool("{=ROT9qSIs8f1}Invasion", HintText = "{=ROTGelAtiBi}Whether or not The Others will eventually cross The Wall and invade Westeros.", RequireRestart = false, Order = 0), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public bool OthersInvasion { get; set; } = true;
        /// <summary>
        /// The default is true. The hint notes that turning this off weakens The Others.
        /// </summary>
        [SettingPropertyBool("{=ROTPBdEpbAE}Raiding", HintText = "{=ROTLFSBBxhP}Whether or not The Others will raid villages. (Note: Raiding is a major source of fresh troops for the Others. Disabling this will nerf them considerably.)", RequireRestart = false, Order = 1), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public bool OthersRaiding { get; set; } = true;
        /// <summary>
        /// The hint notes that turning this off also effectively stops the invasion controlled by
        /// OthersInvasion.
        /// </summary>
        [SettingPropertyBool("{=ROTpQ6k58US}Sieging", HintText = "{=ROT1AqbZFnr}Whether or not The Others will besiege castles and towns. (Note: Disabling this also effectively prevents the invasion.)", RequireRestart = false, Order = 2), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public bool OthersSieging { get; set; } = true;
        /// <summary>
        /// The default is true. It sits at Order 3 in The Others group.
        /// </summary>
        [SettingPropertyBool("{=ROTo6bz7HWI}AI Shackles", HintText = "{=ROTVCiycq7n}Enable or disable artifical constraints on what The Others will siege before a certain amount of in-game time has passed.", RequireRestart = false, Order = 3), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public bool OthersAIShackles { get; set; } = true;
        /// <summary>
        /// The range 0.25f to 3f displays as 25% to 300%, and the default 1 shows as 100%.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTYXWA3h9L}Necromancy Multiplier", 0.25f, 3.00f, "#0%", HintText = "{=ROT2wKMO8mt}Nerf or buff The Others ability to raise wights from the dead.", RequireRestart = false, Order = 4), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public float OthersNecromancyMultiplier { get; set; } = 1;
        /// <summary>
        /// The stored fraction shows as a percent, so the default 0.05f displays as 5%, within the
        /// range 0% to 100%.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROTfm4KMqCo}Lord Conversion Chance", 0.00f, 1f, "#0%", HintText = "{=ROTo8nr4AYp}Chance for lords to be converted to White Walkers when taken prisoner. (AI Only)", RequireRestart = false, Order = 5), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public float OthersLordConversionRate { get; set; } = 0.05f;
        /// <summary>
        /// The format "0.00" has no percent sign, so the value shows as a plain number. The default
        /// 3 appears as 3.00, within the range 0 to 5.
        /// </summary>
        [SettingPropertyFloatingInteger("{=ROT0q0mDzA5}Party Size Limit Growth", 0.00f, 5f, "0.00", HintText = "{=ROTfr9WoOq4}Daily increase in party size limit for Others parties. Not retroactive.", RequireRestart = false, Order = 6), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public float OthersPartySizeLimitGrowth { get; set; } = 3;
        /// <summary>
        /// This is the final setting, at Order 7 in The Others group. The default is false.
        /// </summary>
        [SettingPropertyBool("{=ROTWzXzM6x8}Night King Can Die From Game Start", RequireRestart = false, HintText = "{=ROTgv2nMvgx}If enabled, the Night King can be killed from the beginning if he is defeated. Otherwise he can be killed once the Others have captured every settlement north of The Wall.", Order = 7), SettingPropertyGroup("{=ROTylwfRBE3}The Others", GroupOrder = 7)]
        public bool OthersNKCanDieFromStart { get; set; } = false;
    }
}
