/*
 * Wraps the previously registered kingdom decision permission model and adds vetoes to war and
 * peace proposals, while policy, annexation, expulsion and king selection checks are passed
 * straight through. The war and peace checks first ask the wrapped model and stop if it refuses.
 * They then apply this mod's own rules, and finally ask the wrapped model again, which supplies
 * the returned answer and reason. The storyline-wars behavior is read from SubModule on every
 * access. When it is null, the war check returns right after the elimination test, and the peace
 * check skips its storyline rules.
 */
using System.Collections.Generic;
using System.Linq;
using ROT.CampaignBehaviors;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace ROT.Models
{
    internal class ROTKingdomDecisionPermissionModel : KingdomDecisionPermissionModel
    {
        private readonly KingdomDecisionPermissionModel _previousModel;
        /// <summary>
        /// Built on the first war query and reused afterwards, so it holds whichever kingdom
        /// objects ROTKingdoms returned at that moment.
        /// </summary>
        private List<Kingdom> _protectedKingdoms;
        /// <summary>
        /// Read on every access, so a change to SubModule.StorylineWars takes effect on the next
        /// check without rebuilding the model.
        /// </summary>
        private ROTStorylineWars _storylineWars => SubModule.StorylineWars;

        /// <summary>
        /// Initializes a new instance of the game model component for kingdom polices and decisions.
        /// </summary>
        /// <param name="previousModel">Previous value to use as reference.</param>
        public ROTKingdomDecisionPermissionModel(KingdomDecisionPermissionModel previousModel)
        {
            _previousModel = previousModel;
        }
        
        public override bool IsWarDecisionAllowedBetweenKingdoms(Kingdom kingdom1, Kingdom kingdom2, out TextObject reason)
        {
            // The wrapped model gets the first veto, and when it refuses, its reason is returned
            // unchanged.
            if (_previousModel != null && !_previousModel.IsWarDecisionAllowedBetweenKingdoms(kingdom1,kingdom2, out reason))
            {
                return false;
            }

            if (_protectedKingdoms == null) _protectedKingdoms = new List<Kingdom>
            {
                ROTKingdoms.SummerIsles,
                ROTKingdoms.Skagos,
                ROTKingdoms.YiTiExiles
            };

            // Reset here so that the refusals below without their own message, such as protected
            // kingdoms or eliminated factions, return an empty reason.
            reason = TextObject.Empty;

            // Only kingdom1, the proposing side, is compared with the player's kingdom. An AI
            // kingdom proposing war on Skagos is refused, while the player's kingdom proposing the
            // same war continues to the next checks.
            if (kingdom1 != Clan.PlayerClan.Kingdom && (_protectedKingdoms.Contains(kingdom1) || _protectedKingdoms.Contains(kingdom2))) //Only allow player wars with protected kingdoms
                return false;
                
            if (kingdom1.IsEliminated || kingdom2.IsEliminated) return false;

            //Don't mess with the vanilla storyline if the mod isn't enabled
            if (_storylineWars == null) return _previousModel.IsWarDecisionAllowedBetweenKingdoms(kingdom1, kingdom2, out reason);
            
            var kingdoms = new List<Kingdom>{kingdom1, kingdom2};
            if (ROTSettings.NightsWatchMayNotWar && kingdoms.Contains(ROTKingdoms.NightsWatch)) //Don't even show the option if the war can't happen.
            {
                // This applies whether the Night's Watch is kingdom1 or kingdom2. A proposer ruled
                // by the player clan is exempt, and so is a proposer with no ruling clan.
                if (kingdom1.RulingClan != null && !kingdom1.RulingClan.Equals(Clan.PlayerClan))
                {
                    reason = new TextObject("{=ROT9czgf18Dl}The Night's Watch honor all kings and obey none.");
                    return false;
                }
            }

            if (ROTSettings.FreeFolkMayNotWar && kingdoms.Contains(ROTKingdoms.FreeFolk))
            {
                if (kingdom1.RulingClan != null && !kingdom1.RulingClan.Equals(Clan.PlayerClan))
                {
                    reason = new TextObject("{=ROTNx526ZOsI}The Free Folk do not engage in formal war.");
                    return false;
                }
            }


            // The final answer and reason both come from the wrapped model, which overwrites the
            // empty reason set above.
            return _previousModel.IsWarDecisionAllowedBetweenKingdoms(kingdom1, kingdom2, out reason);
        }

        public override bool IsPeaceDecisionAllowedBetweenKingdoms(Kingdom kingdom1, Kingdom kingdom2, out TextObject reason)
        {
            if (_previousModel != null && !_previousModel.IsPeaceDecisionAllowedBetweenKingdoms(kingdom1, kingdom2, out reason))
            {
                return false;
            }

            reason = TextObject.Empty;
            var kingdoms = new List<Kingdom>{kingdom1, kingdom2};

            if (_storylineWars != null)
            {
                // A storyline-forced war blocks peace for every proposer except the storyline's
                // player kingdom. When PlayerKingdom is null, no proposer is exempt.
                if ((_storylineWars.PlayerKingdom == null || !_storylineWars.PlayerKingdom.Equals(kingdom1))
                    && _storylineWars.IsWarForced(kingdom1, kingdom2)) //Don't really show the option if not doable.
                {
                    reason = new TextObject("{=ROTgMNXWqstl}Your sovereign will not entertain peace.");
                    return false;
                }
            }

            if (_storylineWars?.PlayerKingdom != null && ROTSettings.KingsProtectNightsWatch //Deny the player peace with kingdoms they are supposed to be at war with.
                                          && FactionManager.IsAtWarAgainstFaction(_storylineWars.PlayerKingdom, ROTKingdoms.NightsWatch))
            {
                // Example: the player kingdom and a Night's Watch defender are refused peace,
                // while the player kingdom and the Night's Watch itself fall through to the
                // wrapped model.
                if (!kingdoms.Contains(ROTKingdoms.NightsWatch) && kingdoms.Contains(_storylineWars.PlayerKingdom) && kingdoms.Any(k => _storylineWars.NightsWatchDefenders.Contains(k)))
                {
                    reason = new TextObject("{=ROT8A1gV873Y}Your war with the Night's Watch makes peace impossible.");
                    return false;
                }
            }

            return _previousModel.IsPeaceDecisionAllowedBetweenKingdoms(kingdom1, kingdom2, out reason);
        }

        public override bool IsPolicyDecisionAllowed(PolicyObject policy)
        {
            return _previousModel.IsPolicyDecisionAllowed(policy);
        }

        public override bool IsAnnexationDecisionAllowed(Settlement annexedSettlement)
        {
            return _previousModel.IsAnnexationDecisionAllowed(annexedSettlement);
        }

        public override bool IsExpulsionDecisionAllowed(Clan expelledClan)
        {
            return _previousModel.IsExpulsionDecisionAllowed(expelledClan);
        }

        public override bool IsKingSelectionDecisionAllowed(Kingdom kingdom)
        {
            return _previousModel.IsKingSelectionDecisionAllowed(kingdom);
        }
    }
}
