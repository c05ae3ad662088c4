/*
 * Exposes the mod's options as static read-only properties that never fail when the MCM settings
 * instance is absent. Each property first checks whether MCM's global instance exists. If it does
 * not, the property returns a fixed fallback. Otherwise it reads the matching member of that
 * instance. Nothing is cached, so every read looks up the instance again and reflects its current
 * values.
 */
namespace ROT
{
    internal static class ROTSettings
    {
        /// <summary>
        /// True exactly when MCM has no instance. Every property below tests this before touching
        /// _mcm, and the short-circuit or ternary means _mcm is only dereferenced when an instance
        /// exists.
        /// </summary>
        private static bool _defaults => MCM.Abstractions.Base.Global.GlobalSettings<ROTSettingsMCM>.Instance == null;
        /// <summary>
        /// Fetched afresh on each access rather than stored, so the instance can appear after this
        /// class is first used.
        /// </summary>
        private static ROTSettingsMCM _mcm => MCM.Abstractions.Base.Global.GlobalSettings<ROTSettingsMCM>.Instance;
        /// <summary>
        /// The "!_defaults &amp;&amp;" form makes a flag default to false. Without MCM this returns
        /// false; with MCM it returns the stored value.
        /// </summary>
        public static bool MyLittleWarbandAllowCustomKingdomPartyTroops => !_defaults && _mcm.MyLittleWarbandAllowCustomKingdomPartyTroops;
        /// <summary>
        /// The "_defaults ||" form makes a flag default to true. Without MCM this returns true
        /// without reading _mcm.
        /// </summary>
        public static bool RBMIntegration => _defaults || _mcm.RBMIntegration;
        public static bool Events => _defaults || _mcm.Events;
        public static bool DebuffedMilitias => _defaults || _mcm.debuffedMilitias;
        public static bool KingsProtectNightsWatch => _defaults || _mcm.KingsProtectNightsWatch;
        public static bool NightsWatchMayNotWar => _defaults || _mcm.NightsWatchMayNotWar;
        public static bool FreeFolkMayNotWar => _defaults || _mcm.FreeFolkMayNotWar;
        public static bool Duels => _defaults || _mcm.Duels;
        /// <summary>
        /// Numeric options use a ternary with a literal fallback. Without MCM this is 2; otherwise
        /// it is whatever MCM holds, with no clamping here.
        /// </summary>
        public static int AllowableClanTierDifference => _defaults ? 2 : _mcm.AllowableClanTierDifference;
        public static bool Ravens => _defaults || _mcm.Ravens;
        public static bool EnableRavenAccidents => _defaults || _mcm.EnableRavenAccidents;
        public static bool EnableRavenRestictions => _defaults || _mcm.EnableRavenRestictions;
        public static int RavenFlightTime => _defaults ? 3 : _mcm.RavenFlightTime;
        public static int SendRavenGoldCost => _defaults ? 100 : _mcm.SendRavenGoldCost;
        public static int DragonDamageScaling => _defaults ? 2000 : _mcm.DragonDamageScaling;
        /// <summary>
        /// The fallback is 0.0f, whereas the other float fallbacks in this class are positive.
        /// </summary>
        public static float LethalDragonDamage => _defaults ? 0.0f : _mcm.LethalDragonDamage;
        public static bool FriendlyFire => !_defaults && _mcm.FriendlyFire;
        public static int DragonHealth => _defaults ? 5000 : _mcm.DragonHealth;
        public static float GlobalXPBonus => _defaults ? 2.5f : _mcm.GlobalXPBonus;
        public static int PartyRoleChangeCoolDown => _defaults ? 5 : _mcm.PartyRoleChangeCoolDown;
        public static bool NavalCombat => _defaults || _mcm.NavalCombat;
        public static bool PlayerPlateEncumbrance => _defaults || _mcm.PlayerPlateEncumbrance;
        public static float RenownPerBattle => _defaults ? 1.0f : _mcm.RenownPerBattle;
        public static float RelationPerXBattles => _defaults ? 2.0f : _mcm.RelationPerXBattles;
        public static int MinimumEnemyPartySize => _defaults ? 10 : _mcm.MinimumEnemyPartySize;
        public static bool FormationOrderCallouts => _defaults || _mcm.FormationOrderCallouts;
        public static int EnlistWithEnemiesCooldown => _defaults ? 7 : _mcm.EnlistWithEnemiesCooldown;
        /// <summary>
        /// The fallback is negative (-7), so callers receive a signed offset rather than a level.
        /// </summary>
        public static int GearLevelOffset => _defaults ? -7 : _mcm.GearLevelOffset;
        public static float CraftingStaminaPerBattle => _defaults ? 0.15f : _mcm.CraftingStaminaPerBattle;
        public static bool FormationMarker => _defaults || _mcm.FormationMarker;
        public static bool MarkerBob => _defaults || _mcm.MarkerBob;
        public static float MarkerHeight => _defaults ? 10.0f : _mcm.MarkerHeight;
        public static int MarkerSize => _defaults ? 2 : _mcm.MarkerSize;
        /// <summary>
        /// Without MCM both colour options are empty strings rather than null.
        /// </summary>
        public static string MarkerColor => _defaults ? string.Empty : _mcm.MarkerColor;
        public static string MarkerBorderColor => _defaults ? string.Empty : _mcm.MarkerBorderColor;
        public static bool RelationshipPenaltiesForLeaving => !_defaults && _mcm.RelationshipPenaltiesForLeaving;
        public static bool RelationshipRequirements => _defaults || _mcm.RelationshipRequirements;
        public static bool AllowMultipleRepurchasesofGear => !_defaults && _mcm.AllowMultipleRepurchasesofGear;
        public static float EnlistmentQuestRequirements => _defaults ? 1.0f : _mcm.EnlistmentQuestRequirements;
        public static bool DanysMusic => _defaults || _mcm.DanysMusic;
        public static bool OthersInvasion => _defaults || _mcm.OthersInvasion;
        public static bool OthersSieging => _defaults || _mcm.OthersSieging;
        public static bool OthersRaiding => _defaults || _mcm.OthersRaiding;
        public static float OthersNecromancyMultiplier => _defaults ? 1.0f : _mcm.OthersNecromancyMultiplier;
        public static float OthersLordConversionRate => _defaults ? 0.05f : _mcm.OthersLordConversionRate;
        public static float OthersPartySizeLimitGrowth => _defaults ? 3.0f : _mcm.OthersPartySizeLimitGrowth;
        public static bool OthersNKCanDieFromStart => !_defaults && _mcm.OthersNKCanDieFromStart;
        public static bool OthersAIShackles => _defaults || _mcm.OthersAIShackles;
        /// <summary>
        /// The dropdown's selected position is cast straight to the enum, so position n becomes
        /// (MusicType)n. Without MCM the result is (MusicType)0.
        /// </summary>
        public static MusicType ROTMusicTracks => ((MusicType)(_defaults ? 0 : _mcm.ROTMusicTracks.SelectedIndex));
    }
}
