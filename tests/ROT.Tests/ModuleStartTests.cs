/*
 * Checks that loading the module puts all of its Harmony patches and campaign pieces in place. The
 * first test reads the module's private Harmony instance and collects the class of every patch
 * method that instance owns. It compares that set with every patch class found by reflection, plus
 * three classes named in the test. It then starts a second campaign and checks that no prefix was
 * added twice. The second test looks up each named campaign behaviour and each non-abstract model
 * type in the module, and checks that the running campaign uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace ROT.Tests
{
    public class ModuleStartTests : CampaignTest
    {
        private static readonly Assembly Module = typeof(SubModule).Assembly;

        [Fact]
        public void ModuleLoadPatchesEveryHarmonyPatchClassAndTheRunTimePatches()
        {
            // The Harmony id is read from the private _harmony field on the live SubModule
            // instance, so only patches applied by that instance are counted below.
            string harmonyId = ((Harmony)AccessTools.Field(typeof(SubModule), "_harmony").GetValue(Launcher.Host.SubModule)).Id;
            var patchClasses = new HashSet<Type>();
            // Every patched method in the process is scanned, and patches from other Harmony
            // owners are filtered out by id, so a class counts only if this module applied it.
            foreach (MethodBase original in Harmony.GetAllPatchedMethods())
            {
                Patches info = Harmony.GetPatchInfo(original);
                foreach (Patch patch in info.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers).Concat(info.Finalizers))
                {
                    if (patch.owner == harmonyId)
                    {
                        patchClasses.Add(patch.PatchMethod.DeclaringType);
                    }
                }
            }

            // A type is expected if it has a class-level HarmonyPatch attribute and at least one
            // patch method. The three named classes are looked up with Single, so a rename or a
            // duplicate name throws rather than being silently skipped.
            var expected = AccessTools.GetTypesFromAssembly(Module)
                .Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Length > 0 && t.GetMethods(AccessTools.all).Any(IsPatchMethod))
                .Concat(new[] { "DefaultSettlementProsperityModelPatches", "TakePrisonerActionPatch", "TakePrisonerActionPatch2" }
                    .Select(name => Module.GetTypes().Single(t => t.Name == name)))
                .ToList();
            // The lower bound makes the test fail if the reflection filter matches almost nothing,
            // which the Empty check alone would let pass.
            Assert.True(expected.Count > 40);
            Assert.Empty(expected.Where(t => !patchClasses.Contains(t)).Select(t => t.FullName));

            // Another campaign in the same session patches nothing twice.
            int Prefixes() => Harmony.GetPatchInfo(AccessTools.Method(typeof(TakePrisonerAction), "ApplyInternal")).Prefixes.Count(p => p.owner == harmonyId);
            // The prefix count on ApplyInternal is taken before the second start; if startup
            // patched again, the same owner would show more prefixes after StartOption returns.
            int once = Prefixes();
            Launcher.Host.StartOption("Into the Realm");
            Assert.Equal(once, Prefixes());
        }

        // Harmony's own rule: a patch method is named after its kind or carries that kind's attribute.
        private static bool IsPatchMethod(MethodInfo method)
        {
            // A method matching either test counts, so a class that has the attribute but only
            // helper methods is left out of the expected set.
            return new[] { "Prefix", "Postfix", "Transpiler", "Finalizer" }.Contains(method.Name)
                || method.GetCustomAttributes(false).Any(a => a is HarmonyPrefix || a is HarmonyPostfix || a is HarmonyTranspiler || a is HarmonyFinalizer);
        }

        [Fact]
        public void CampaignStartsWithTheModuleBehavioursAndModels()
        {
            string[] behaviours =
            {
                "ROTStorylineWars", "ROTDuelsBehavior", "ROTRavenBehavior", "ROTEventBehavior", "ROTGankBehavior",
                "ROTSpawnUniqueWanderers", "ROTTownTradersBehavior", "ROTTradeBoundBehavior", "ROTCoreBehavior", "ROTRaceMap",
                "ROTTroopRecruiter", "ROTDragonBehavior", "ValyrianThiefCampaignBehavior", "ROTClanRecruitBehavior",
                "ROTHouseTroopsBehavior", "ROTEnlistmentBehavior", "ROTEnlistmentMenuBehavior", "ROTRedWeddingBehavior",
                "ROTSendToWallBehavior", "ROTOthersCampaignBehavior", "ROTEasterEggWeapons", "ROTBanditLeaveHideouts",
                "ROTRelationshipsBehavior", "ROTRBMCompatibility"
            };
            // GetCampaignBehavior is generic, so it is taken by reflection once and closed over
            // each behaviour type found by its simple name.
            MethodInfo get = typeof(Campaign).GetMethod(nameof(Campaign.GetCampaignBehavior));
            foreach (string name in behaviours)
            {
                Type type = Module.GetTypes().Single(t => t.Name == name);
                Assert.True(get.MakeGenericMethod(type).Invoke(Campaign.Current, null) != null, name + " is not registered");
            }
            // A null here means the host's item-finding behaviour is absent from the running
            // campaign.
            Assert.Null(Campaign.Current.GetCampaignBehavior<FindingItemOnMapBehavior>());

            // Every model the module has replaces the host's; the castle militia model wraps the settlement militia one.
            var inForce = typeof(GameModels).GetProperties().Select(p => p.GetValue(Campaign.Current.Models)?.GetType())
                .Append(MissionGameModels.Current.AgentStatCalculateModel.GetType()).ToList();
            // The wrapped settlement militia model fills no GameModels slot of its own, so its
            // name is excluded or the Empty check would always fail.
            var models = Module.GetTypes().Where(t => typeof(GameModel).IsAssignableFrom(t) && !t.IsAbstract && t.Name != "ROTSettlementMilitiaModel").ToList();
            Assert.True(models.Count > 20);
            Assert.Empty(models.Where(t => !inForce.Contains(t)).Select(t => t.Name));
            // The militia slot must hold the castle model, which is the one that wraps the
            // excluded settlement model.
            Assert.Equal("ROTEasyCastleMilitiaModel", Campaign.Current.Models.SettlementMilitiaModel.GetType().Name);
        }
    }
}
