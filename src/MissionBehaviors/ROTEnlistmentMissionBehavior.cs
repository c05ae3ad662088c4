/*
 * Ties the player, serving under an enlisted hero, to one formation of that hero's army, and
 * counts the player's kills for the enlistment quest. When deployment ends, command of the
 * player's team goes to the AI. The player's equipment decides a formation class, and a random
 * non-empty formation of that class in the hero's team becomes PlayerAssignedFormation. If
 * enabled, a billboard marker then floats above that formation each tick. It eases toward the
 * formation, bobs, jumps when far behind, and is rebuilt when the colour settings change. The
 * static formation reference is cleared when the mission ends.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using ROT.CampaignBehaviors;
using TaleWorlds.Core;
using TaleWorlds.DotNet;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.GauntletUI;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.ViewModelCollection;
using TaleWorlds.ObjectSystem;
using ROT.MissionBehaviors;
using Formation = TaleWorlds.MountAndBlade.Formation;

namespace ROT.MissionBehaviors
{
    partial class ROTEnlistmentMissionBehavior : MissionLogic
    {
        /// <summary>
        /// The fraction of the remaining distance the marker closes per second of dt.
        /// </summary>
        private const float _speedLimit = 1f;


        /// <summary>
        /// Counts down every tick and is set to 3 after any jump, so jumps over 50 units happen at
        /// most once every 3 seconds.
        /// </summary>
        private float _teleportCooldown = 0;

        /// <summary>
        /// Bob offset moves between 0 and 3 at 3 units per second; _bobDown holds the current
        /// direction.
        /// </summary>
        private float _bobAmount;
        private bool _bobDown;

        /// <summary>
        /// The colours the current marker was built with; TickMarker compares them with the
        /// settings to detect a change.
        /// </summary>
        private string _cachedColor;
        private string _cachedBorderColor;

        private GameEntity _markerEntity;



        /// <summary>
        /// Read once when the behaviour is built; a null quest disables kill counting.
        /// </summary>
        private readonly EnlistmentVassalageQuest _quest = SubModule.EnlistmentBehavior.Quest;

        /// <summary>
        /// Static, so it is readable without this instance. It is set when deployment ends and
        /// reset to null in OnEndMissionInternal.
        /// </summary>
        internal static Formation PlayerAssignedFormation { get; set; }

        public override void OnMissionModeChange(MissionMode oldMissionMode, bool atStart)
        {
            base.OnMissionModeChange(oldMissionMode, atStart);


            if (oldMissionMode == MissionMode.Deployment) // deployment finished
            {
                Mission.MainAgent?.Team.DelegateCommandToAI();

                // The class comes from the player's own loadout, not from the formation the player
                // was placed in.
                FormationClass playerFormationClass = GetFormationClass(Mission.MainAgent);

                // The team is matched first by its general being the enlisted hero, then by any
                // active agent being that hero.
                Team team = Mission.Teams.FirstOrDefault((t) => t.GeneralAgent?.Character.StringId == SubModule.EnlistmentBehavior.EnlistedHero.StringId);

                if(team == null)
                    team = Mission.Teams.FirstOrDefault((t) =>t.ActiveAgents.Any((a) => a.Character?.StringId == SubModule.EnlistmentBehavior.EnlistedHero.StringId));
                
                // Null when no team is found or no non-empty formation's fallback class matches;
                // the marker is then removed on its first tick.
                PlayerAssignedFormation = team?.FormationsIncludingEmpty.Where((f)=>f.CountOfUnits > 0).Where((f) => f.PhysicalClass.FallbackClass() == playerFormationClass).GetRandomElementInefficiently();


                if (ROTSettings.FormationMarker)
                {
                    _markerEntity = CreateMarkerEntity(ROTSettings.MarkerColor, ROTSettings.MarkerBorderColor);
                    _cachedColor = ROTSettings.MarkerColor;
                    _cachedBorderColor = ROTSettings.MarkerBorderColor;
                    // A dt of 1 with teleport set places the new marker straight on its target and
                    // starts the jump cooldown.
                    TickMarker(1, true);
                }
            }
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            if (_quest == null || affectedAgent == null)
            {
                return;
            }


            // Only kills made by the player's own agent count toward the quest.
            if (Mission.MainAgent == null || Mission.MainAgent != affectorAgent)
            {
                return;
            }


            if (!affectedAgent.IsEnemyOf(affectorAgent) || affectedAgent.IsMount)
            {
                return;
            }
            
            // One kill can advance up to three counters: every enemy kill, plus lord kills for
            // heroes, plus nemesis kills for battle tier 6 and above.
            _quest.EnemyKills.UpdateCurrentProgress(_quest.EnemyKills.CurrentProgress + 1);
            if (affectedAgent.Character.IsHero)
            {
                _quest.LordKills.UpdateCurrentProgress(_quest.LordKills.CurrentProgress + 1);
            }
            
            if (affectedAgent.Character.GetBattleTier() >= 6)
            {
                _quest.NemesisKills.UpdateCurrentProgress(_quest.NemesisKills.CurrentProgress + 1);
            }
        }

        /// <summary>
        /// Mounted agents map to HorseArcher or Cavalry and foot agents to Ranged or Infantry, by
        /// whether they have a ranged weapon. Without equipment the character's own class is used,
        /// and Infantry when the agent or character is null.
        /// </summary>
        private FormationClass GetFormationClass(Agent agent)
        {
            if(agent?.Equipment != null)
            {
                bool isMounted = agent.HasMount;
                bool hasRanged = agent.HasRangedWeapon(false);

                if (!isMounted)
                {
                    return hasRanged ? FormationClass.Ranged : FormationClass.Infantry;
                }
                else
                {
                    return hasRanged ? FormationClass.HorseArcher : FormationClass.Cavalry;
                }
            }
            else
            {
                return agent?.Character?.GetFormationClass() ?? FormationClass.Infantry;
            }
        }


        public override void OnEndMissionInternal()
        {
            base.OnEndMissionInternal();
            PlayerAssignedFormation = null;
            if (ROTSettings.FormationOrderCallouts)
            {
                // The notification is finalized only when order callouts are enabled.
                GauntletGameNotification.OnFinalize();
            }
        }
        
        public override void OnMissionTick(float dt)
        {

            base.OnMissionTick(dt);

            TickMarker(dt, false);
        }

        private void TickMarker(float dt, bool teleport)
        {
            if(_markerEntity == null)
                return;

            // Once removed here the marker is not rebuilt during this mission, because only the
            // end of deployment creates it.
            if (PlayerAssignedFormation == null || PlayerAssignedFormation.CountOfUnits == 0 || Mission.MainAgent == null)
            {
                Mission.Scene.RemoveEntity(_markerEntity, 111);
                _markerEntity = null;
                return;
            }

            if (!Mission.MainAgent.IsActive())
            {
                Mission.Scene.RemoveEntity(_markerEntity, 111);
                _markerEntity = null;
                return;
            }
        

         
            
            _teleportCooldown -= dt;



            // The target is the formation's median ground position raised by the configured
            // height, plus the bob offset.
            Vec3 targetPos = PlayerAssignedFormation.QuerySystem.MedianPosition.GetGroundVec3();
            targetPos.z += ROTSettings.MarkerHeight;


            if (ROTSettings.MarkerBob)
            {
                if (_bobDown)
                {
                    _bobAmount -= dt * 3;
                    if (_bobAmount <= 0)
                    {
                        _bobAmount = 0;
                        _bobDown = false;
                    }
                }
                else
                {
                    _bobAmount += dt * 3;
                    if (_bobAmount >= 3)
                    {
                        _bobAmount = 3;
                        _bobDown = true;
                    }
                }

                targetPos.z += _bobAmount;
            }


            Vec3 curPos = _markerEntity.GetGlobalFrame().origin;
            float distance = curPos.Distance(targetPos);
            if (distance > 50)
            {
                if(_teleportCooldown <=0)
                    teleport = true;
            }

            Vec3 targetDir = targetPos - curPos;
            targetDir.Normalize();
            // The step is dt times distance, capped at the distance, so the gap shrinks by a share
            // each frame. At dt 0.0167 and distance 20 the marker moves about 0.33; any dt of 1 or
            // more closes the whole gap.
            targetDir *= Math.Min(_speedLimit * dt * distance, distance);

            // Built from Identity each tick, so MarkerSize is the only change to the rotation.
            MatrixFrame frame = MatrixFrame.Identity;
            frame.origin = teleport ? targetPos : curPos + targetDir;
            frame.rotation.ApplyScaleLocal(ROTSettings.MarkerSize);


            _markerEntity.SetFrame(ref frame);
            _markerEntity.SetVisibilityExcludeParents(true);

            if (teleport)
            {
                _teleportCooldown = 3;
            }


            // A colour change swaps in a fresh entity, which later ticks then position.
            if (_cachedColor != ROTSettings.MarkerColor ||
                _cachedBorderColor != ROTSettings.MarkerBorderColor)
            {
                Mission.Scene.RemoveEntity(_markerEntity, 111);
                _markerEntity = CreateMarkerEntity(ROTSettings.MarkerColor, ROTSettings.MarkerBorderColor);
                _cachedColor = ROTSettings.MarkerColor;
                _cachedBorderColor = ROTSettings.MarkerBorderColor;
            }
        }

        private GameEntity CreateMarkerEntity(string color, string color2)
        {
            GameEntity markerEntity = GameEntity.CreateEmpty(Mission.Scene, true);

            markerEntity.EntityFlags |= EntityFlags.DoNotCollideWithRaycast;
            // The mesh's white base colour is kept only when the configured colour fails to parse.
            markerEntity.AddMultiMesh(MetaMesh.GetCopy("billboard_unit_mesh", true, false), true);
            markerEntity.GetFirstMesh().Color = 0xFFFFFFFF;

            // Works on a copy of the material, so setting the texture does not change the shared
            // resource.
            Material material = Material.GetFromResource("formation_icon").CreateCopy();

            Texture markerTexture = Texture.GetFromResource("plain_yellow");
            material.SetTexture(Material.MBTextureType.DiffuseMap2, markerTexture);

            markerEntity.GetFirstMesh().SetMaterial(material);


            if (HexToUInt(color, out uint col))
            {
                markerEntity.GetFirstMesh().Color = col;
            }

            if (HexToUInt(color2, out uint col2))
            {
                markerEntity.GetFirstMesh().Color2 = col2;
            }

            return markerEntity;
        }

        /// <summary>
        /// Reads a hex colour such as "#FF8800", "FF8800" or "0xFF8800" as opaque ARGB, or eight
        /// digits as ARGB with their own alpha. Blank or anything else gives false, leaving the
        /// marker white.
        /// </summary>
        private static bool HexToUInt(string hex, out uint value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(hex))
            {
                return false;
            }
            string digits = hex.Trim();
            if (digits.StartsWith("#"))
            {
                digits = digits.Substring(1);
            }
            else if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                digits = digits.Substring(2);
            }
            // The prefixes are stripped first because AllowHexSpecifier takes bare digits only.
            // The length check runs before parsing, so only 6 or 8 digits reach TryParse.
            if ((digits.Length != 6 && digits.Length != 8) ||
                !uint.TryParse(digits, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                value = 0;
                return false;
            }
            if (digits.Length == 6)
            {
                // Six digits get full alpha: "FF8800" parses to 0x00FF8800 and becomes 0xFFFF8800.
                value |= 0xFF000000;
            }
            return true;
        }
    }
}
