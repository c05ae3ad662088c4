/*
 * Runs a two-phase stealth rescue, with the phase chosen by the constructor's argument, in which
 * the player leads Robb Stark (the prisoner agent) past Bolton and Frey guards spawned at tagged
 * points. AfterStart spawns everyone and builds _guardAgents, which OnAgentHit, the tick checks
 * and OnAgentRemoved then read and shrink. Guards cannot raise an alarm until the player or Robb
 * comes near or one of them is hit. OnMissionTick runs a proximity check every frame and slower
 * checks about twice a second, and it ends the mission when Robb is gone or, in phase 2, has left
 * the escape area. OnEndMission turns the outcome into quest failure, the hand-off to phase two,
 * or success.
 */
using Helpers;
using ROT.Events;
using static ROT.Events.RedWeddingEvent;
using ROT.Misc;
using psai.net;
using SandBox;
using SandBox.Missions.AgentBehaviors;
using SandBox.Missions.MissionLogics;
using SandBox.Missions.MissionLogics.Towns;
using SandBox.SandBoxHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.Objects;
using TaleWorlds.ObjectSystem;

namespace ROT.MissionBehaviors
{
	internal partial class ROTRedWeddingController : PrisonBreakMissionController
	{
        /// <summary>
        /// A value of 1 selects the keep setup and door locking; any other value runs the town
        /// setup. A value of 2 also enables the teleport, Roose's patrol and the escape-area check.
        /// </summary>
        private readonly int _phase;
		/// <summary>
		/// Compared against a squared distance, so Robb reacts to a guard closer than about 1.73
		/// units (the square root of 3).
		/// </summary>
		private const int PrisonerSwitchToAlarmedDistance = 3;
		private readonly CharacterObject _prisonerCharacter, _companionCharacter;
		/// <summary>
		/// _guardAgents shrinks as guards are removed; _agentsToRemove is faded out and emptied on
		/// every half-second check.
		/// </summary>
		private List<Agent> _guardAgents, _agentsToRemove;
		private Agent _prisonerAgent, _roose;
		private List<AreaMarker> _areaMarkers;
		/// <summary>
		/// _teleported makes the phase-2 teleport happen only once.
		/// </summary>
		private bool _isPrisonerFollowing, _teleported;
		/// <summary>
		/// Accumulates frame time; the half-second checks run when it reaches 0.5 and reset it to
		/// zero, so any leftover time is dropped.
		/// </summary>
		private float _dt;
		/// <summary>
		/// Counts how many points of each spawn tag MakeGuard has used, so repeated calls take the
		/// tag's points in order.
		/// </summary>
		private readonly Dictionary<string, int> _usedSpawnPoints = new Dictionary<string, int>();

        /// <summary>
        /// Also compared against a squared distance: 325 means about 18 units.
        /// </summary>
        private const float _alarmRange = 325;

        /// <summary>
        /// Static, so the remembered music segment carries over between instances of this
        /// controller.
        /// </summary>
        private static int _segmentID = 0;

        private float _lastChatterCallout = 0;
        /// <summary>
        /// Starting at -60 lets the first attack callout fire at mission time 0, while chatter must
        /// wait until time 60.
        /// </summary>
        private float _lastAttackCallout = -60;

        private readonly TextObject[] _robbsAttackCallouts = new TextObject[]
        {
            new TextObject("{=ROTq7hY8mO6}For House Stark!"),
            new TextObject("{=ROTWhm30gga}I will cut you down!"),
            new TextObject("{=ROTzPVo8GDb}For the North!"),
            new TextObject("{=ROTdgWYeTEV}For Winterfell!")
        };

        private readonly TextObject[] _robbsChatterCallouts = new TextObject[]
        {
            new TextObject("{=ROTVSjSiXog}The Boltons will pay for betraying their King."),
            new TextObject("{=ROTQhAsIk5O}I'm coming for you Lord Bolton..."),
            new TextObject("{=ROTIGX0zh6s}If we get out of here alive, you will have my eternal gratitude."),
            new TextObject("{=ROTu7zt0NiW}I can smell the Lannisters behind this.")
        };

        public ROTRedWeddingController(int phase)
			: base(null, null)
		{
            _phase = phase;
            _prisonerCharacter = ROTLords.RobbStark.CharacterObject;
        }

		/// <summary>
		/// Spawns the player, the location's people and the guards, then Robb beside the player
		/// unless the location already holds him. Guards start unable to get alarmed; teams, Robb's
		/// following and the doors are set up last.
		/// </summary>
		public override void AfterStart()
		{
			Mission.SetMissionMode(MissionMode.Stealth, true);
			MissionAgentHandler missionAgentHandler = Mission.GetMissionBehavior<MissionAgentHandler>();
			missionAgentHandler.SpawnPlayer(civilianEquipment: false, noHorses: true);
			missionAgentHandler.SpawnLocationCharacters();
			if (_phase == 1)
			{
				KeepAfterStart();
			}
			else
			{
				TownAfterStart();
			}
			ArrangeGuardCount();

			// Robb may already be present among the location characters; only when he is not is he
			// spawned as a friendly companion at the player's position.
			_prisonerAgent = Mission.Agents.FirstOrDefault(x => x.Character == _prisonerCharacter);
			if (_prisonerAgent == null)
			{
				AgentData agentData = new AgentData(new SimpleAgentOrigin(_prisonerCharacter))
					.Monster(FaceGen.GetMonsterWithSuffix(_prisonerCharacter.Race, "_settlement"))
					.NoHorses(true);
				LocationCharacter locationCharacter = new LocationCharacter(agentData, SandBoxManager.Instance.AgentBehaviorManager.AddCompanionBehaviors, null, true, LocationCharacter.CharacterRelations.Friendly, null, false, false, null, false, false, true);
				_prisonerAgent = missionAgentHandler.SpawnWanderingAgent(locationCharacter, new MatrixFrame(Mat3.Identity, Agent.Main.Position));
			}
			// Needs _prisonerAgent to be set, so it comes after the spawn fallback.
			PreparePrisonAgent();

			foreach (Agent agent in _guardAgents)
			{
				// Clears only CanGetAlarmed and keeps the other flags; the proximity checks and
				// hits set it again later.
				agent.SetAgentFlags(agent.GetAgentFlags() & ~AgentFlag.CanGetAlarmed);
			}
			SetTeams();
			// These calls read _prisonerAgent and _guardAgents, so they come after both are
			// filled.
			SwitchPrisonerFollowingState(forceFollow: true);
			UpdateDoorPermission();
			// Removed again in OnEndMission.
			Mission.IsAgentInteractionAllowed_AdditionalCondition += new Func<bool>(IsAgentInteractionAllowed_AdditionalCondition);
		}

		private void KeepAfterStart()
		{
		}

		private void TownAfterStart()
		{
			MissionAgentHandler.SpawnHorses();
			MissionAgentHandler.SpawnSheeps();
			MissionAgentHandler.SpawnCows();
			MissionAgentHandler.SpawnHogs();
			MissionAgentHandler.SpawnGeese();
			MissionAgentHandler.SpawnChicken();
		}

		public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
		{
			// Only guards matter here, and only the first hit on a guard that cannot yet be
			// alarmed. That guard and every guard within 10 units (squared distance below 100),
			// itself included, become able to get alarmed and lose CanRetreat.
			base.OnAgentHit(affectedAgent, affectorAgent, in affectorWeapon, in blow, in attackCollisionData);
			if (!_guardAgents.Contains(affectedAgent))
			{
				return;
			}
			var flags = affectedAgent.GetAgentFlags();
			if ((flags & AgentFlag.CanGetAlarmed) == 0)
			{
				affectedAgent.SetAgentFlags((flags | AgentFlag.CanGetAlarmed) & ~AgentFlag.CanRetreat);
				foreach (Agent agent in _guardAgents)
				{
					if (agent.Position.DistanceSquared(affectedAgent.Position) < 100f)
					{
						flags = agent.GetAgentFlags();
						agent.SetAgentFlags((flags | AgentFlag.CanGetAlarmed) & ~AgentFlag.CanRetreat);
					}
				}
			}
		}

		public override void OnMissionTick(float dt)
		{
			_dt += dt;

            // Phase 2 moves the player and Robb to the same fixed point once, on the first tick
            // after the mission reaches the Continuing state.
            if (!_teleported && _phase == 2 && Mission.CurrentState == Mission.State.Continuing)
			{
				_teleported = true;
                Agent.Main.TeleportToPosition(new Vec3(711, 705, 50));
                _prisonerAgent.TeleportToPosition(new Vec3(711, 705, 50));
            }

            // Runs every frame; the checks below run about twice a second.
            CheckPrisonerSwitchToAlarmState();

			if (_dt >= 0.5f)
			{
				_dt = 0f;
                CheckGuardSwitchToAlarmState();
                CheckCallouts();
                // When the playing segment differs from the stored one, the music restarts with
                // segment 423 and the segment then current is stored, so this does not repeat
                // while that segment keeps playing.
                if (PsaiCore.Instance.GetCurrentSegmentId() != _segmentID)
                {
                    PsaiCore.Instance.StopMusic(true);
                    PsaiCore.Instance.PlaySegment(423);
                    _segmentID = PsaiCore.Instance.GetCurrentSegmentId();
                }

                MissionHelper.FadeOutAgents(_agentsToRemove, true, true);
				_agentsToRemove.Clear();

				// A removed Robb has been nulled by OnAgentRemoved, so the mission ends here and
				// OnEndMission reports his death.
				if (_prisonerAgent?.IsActive() != true)
				{
					base.Mission.EndMission();
				}
				else if (_phase == 2 && _prisonerAgent.Position.AsVec2 is Vec2 pos && _teleported && !(pos.X >= 632 && pos.Y >= 613 && pos.X <= 806 && pos.Y <= 794))
				{
					// Reached once Robb, after the phase-2 teleport, stands outside the rectangle
					// X 632–806, Y 613–794. With no alarmed guard the mission ends. Otherwise the
					// reminder shows when the whole mission seconds are a multiple of 5; at 10.0
					// and 10.4, for example, both checks fall in second 10, so it can show twice
					// in that second.
					if (_guardAgents.IsEmpty() || _guardAgents.All(x => x.CurrentWatchState != Agent.WatchState.Alarmed))
					{
						base.Mission.EndMission();
					}
					else if ((int)base.Mission.CurrentTime % 5 == 0)
					{
						MBInformationManager.AddQuickInformation(new TextObject("{=ROTGYhp08yv}You must defeat your pursuers to finish the mission."), 1000);
					}
				}
			}
		}
        
		private void CheckCallouts()
		{
			// Chatter plays only while no guard is alarmed, Robb is within about 3.16 units of the
			// player (squared distance 10), and 60 seconds have passed since the last line.
			if (_guardAgents.All(x => x.CurrentWatchState != Agent.WatchState.Alarmed))
			{
				if (Mission.MainAgent != null && _prisonerAgent != null && _prisonerAgent.IsActive() && _prisonerAgent.Position.DistanceSquared(Mission.MainAgent.Position) < 10f)
				{
					if (base.Mission.CurrentTime - _lastChatterCallout >= 60)
					{
						MBInformationManager.AddQuickInformation(_robbsChatterCallouts.GetRandomElementInefficiently(), 1000, _prisonerAgent.Character);
						_lastChatterCallout = base.Mission.CurrentTime;
					}
				}
			}
		}

		public override void OnAgentInteraction(Agent userAgent, Agent agent)
		{
			// Talking to Robb toggles between following the player and crouching in place;
			// IsThereAgentAction offers this action for Robb only.
			if (userAgent == Agent.Main && agent == _prisonerAgent)
			{
				SwitchPrisonerFollowingState();
			}
		}

		public override bool IsThereAgentAction(Agent userAgent, Agent otherAgent)
		{
			if (userAgent == Agent.Main)
			{
				return otherAgent == _prisonerAgent;
			}
			return false;
		}

		public override void OnAgentAlarmedStateChanged(Agent agent, Agent.AIStateFlag flag)
		{
			// Any new alarm state other than Cautious puts Robb back to following, which also
			// clears his CanGetAlarmed flag and his AI state flags.
			if (agent == _prisonerAgent && flag != Agent.AIStateFlag.Cautious)
			{
				SwitchPrisonerFollowingState(forceFollow: true);
			}
			// Roose's shout shows on each such change, not only the first.
			if (agent == _roose && flag != Agent.AIStateFlag.Cautious)
			{
				MBInformationManager.AddQuickInformation(new TextObject("{=ROTrNPv1Faf}A holdfast to whoever brings me Robb Stark's head!"), 5000, _roose.Character);
			}

			// Runs for every agent's change, since a guard's alarm can close the doors in phase 1.
			UpdateDoorPermission();
		}

		private void ArrangeGuardCount()
		{
			_agentsToRemove = new List<Agent>();
			MissionAgentHandler missionAgentHandler = Mission.GetMissionBehavior<MissionAgentHandler>();
			_guardAgents = new List<Agent>();
			int count;
			// Roose is made once, only in phase 2, and only if the roose_patrol tag has a usable
			// point.
			if (_phase == 2)
			{
				MakeGuard("roose_patrol", ROTClans.Bolton.Banner, ROTLords.RooseBolton.CharacterObject.StringId, false, true);
            }
			// One MakeGuard call per usable point of the tag; MakeGuard's per-tag counter picks
			// the next point each time.
			count = missionAgentHandler.GetAllUsablePointsWithTag("sp_bolton_with_spear").Count;
			for (int i = 0; i < count; i++)
			{
				MakeGuard("sp_bolton_with_spear", ROTClans.Bolton.Banner, "bolton_flayer", true, false);
			}
			count = missionAgentHandler.GetAllUsablePointsWithTag("sp_bolton").Count;
			for (int i = 0; i < count; i++)
			{
				MakeGuard("sp_bolton", ROTClans.Bolton.Banner, "bolton_flayer", false, false);
			}
			count = missionAgentHandler.GetAllUsablePointsWithTag("sp_frey_patrol").Count;
			for (int i = 0; i < count; i++)
			{
				MakeGuard("sp_frey_patrol", ROTClans.Frey.Banner, "frey_assassin", false, true);
			}
			count = missionAgentHandler.GetAllUsablePointsWithTag("sp_guard_archer").Count;
			for (int i = 0; i < count; i++)
			{
				MakeGuard("sp_guard_archer", ROTClans.Frey.Banner, "frey_assassin", false, true);
			}
			count = missionAgentHandler.GetAllUsablePointsWithTag("sp_frey_with_spear").Count;
			for (int i = 0; i < count; i++)
			{
				MakeGuard("sp_frey_with_spear", ROTClans.Frey.Banner, "guard_of_the_crossing", true, false);
			}
			// The final list is rebuilt from every agent in the mission. Any soldier character or
			// Roose counts as a guard, including agents spawned with the location, minus agents
			// queued for removal.
			_guardAgents = Mission.Agents.Where(delegate(Agent x)
			{
				CharacterObject characterObject = x.Character as CharacterObject;
				return (characterObject != null && (characterObject.IsSoldier || characterObject.StringId == ROTLords.RooseBolton.CharacterObject.StringId)) && !_agentsToRemove.Contains(x);
			}).ToList();
		}

		/// <summary>
		/// Spawns one guard of the given troop at the next unused usable point with the tag; when
		/// the tag's points are used up, no guard is added. Patrols wander between the tag's points,
		/// the others stand guard. With a spear the first polearm goes to the first weapon slot.
		/// Roose Bolton's agent is kept in _roose.
		/// </summary>
		private void MakeGuard(string spawnTag, Banner banner, string troopId, bool withSpear, bool isPatrol)
		{
			MissionAgentHandler missionAgentHandler = Mission.GetMissionBehavior<MissionAgentHandler>();
			var points = missionAgentHandler.GetAllUsablePointsWithTag(spawnTag);
			// TryGetValue leaves used at 0 for a new tag. With three points, successive calls take
			// points 0, 1 and 2, and a fourth call returns early.
			_usedSpawnPoints.TryGetValue(spawnTag, out int used);
			CharacterObject troop = MBObjectManager.Instance.GetObject<CharacterObject>(troopId);
			if (troop == null || used >= points.Count)
			{
				return;
			}
			_usedSpawnPoints[spawnTag] = used + 1;

			Equipment equipment = troop.FirstBattleEquipment.Clone(false);
			if (withSpear)
			{
				IfEquipmentHasSpearSwapSlots(equipment);
			}
			AgentData agentData = new AgentData(new SimpleAgentOrigin(troop, -1, banner))
				.Monster(FaceGen.GetMonsterWithSuffix(troop.Race, "_settlement"))
				.Equipment(equipment)
				.NoHorses(true);
			LocationCharacter.AddBehaviorsDelegate addBehaviors = isPatrol
				? SandBoxManager.Instance.AgentBehaviorManager.AddWandererBehaviors
				: SandBoxManager.Instance.AgentBehaviorManager.AddStandGuardBehaviors;
			LocationCharacter locationCharacter = new LocationCharacter(agentData, addBehaviors, spawnTag, true, LocationCharacter.CharacterRelations.Enemy, null, false, false, null, false, false, true);
			Agent agent = missionAgentHandler.SpawnWanderingAgent(locationCharacter, points[used].GameEntity.GetGlobalFrame());
			// Matched by troop id, so Roose is recorded only when he is spawned by this method.
			if (troopId == ROTLords.RooseBolton.CharacterObject.StringId)
			{
				_roose = agent;
			}
		}

		private static bool IfEquipmentHasSpearSwapSlots(Equipment equipment)
		{
			// Scans the weapon slots from WeaponItemBeginSlot up to NumAllWeaponSlots. The first
			// item whose primary weapon is a polearm is swapped into Weapon0 and true is returned;
			// without one, the equipment is left unchanged and false is returned.
			for (EquipmentIndex equipmentIndex = EquipmentIndex.WeaponItemBeginSlot; equipmentIndex < EquipmentIndex.NumAllWeaponSlots; equipmentIndex++)
			{
				ItemObject item = equipment[equipmentIndex].Item;
				if (item != null && item.WeaponComponent.PrimaryWeapon.IsPolearm)
				{
					Equipment.SwapWeapons(equipment, equipmentIndex, EquipmentIndex.Weapon0);
					return true;
				}
			}
			return false;
		}

		private void PreparePrisonAgent()
		{
			_prisonerAgent.Health = _prisonerAgent.HealthLimit;
			_prisonerAgent.Defensiveness = 2f;
			AgentNavigator agentNavigator = _prisonerAgent.GetComponent<CampaignAgentComponent>().AgentNavigator;
			// Robb's navigator loses its AlarmedBehaviorGroup, leaving the DailyBehaviorGroup
			// whose FollowAgentBehavior SwitchPrisonerFollowingState drives.
			agentNavigator.RemoveBehaviorGroup<AlarmedBehaviorGroup>();
		}

		public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
		{
			if (_guardAgents.Contains(affectedAgent))
			{
				// Each guard removal may reopen the phase-1 doors and clears Robb's CanGetAlarmed
				// flag.
				_guardAgents.Remove(affectedAgent);
				UpdateDoorPermission();
				if (_prisonerAgent != null)
				{
					var flags = _prisonerAgent.GetAgentFlags();
					_prisonerAgent.SetAgentFlags(flags & ~AgentFlag.CanGetAlarmed);
				}
			}
			else if (_prisonerAgent == affectedAgent)
			{
				_prisonerAgent = null;
			}
		}

		private void CheckPrisonerSwitchToAlarmState()
		{
			// Runs every frame: any guard within about 1.73 units lets Robb be alarmed, and an
			// attack callout shows at most once per 60 seconds.
			foreach (Agent agent in _guardAgents)
			{
				if (_prisonerAgent != null && _prisonerAgent.Position.DistanceSquared(agent.Position) < PrisonerSwitchToAlarmedDistance)
				{
					var flags2 = _prisonerAgent.GetAgentFlags();
					_prisonerAgent.SetAgentFlags(flags2 | AgentFlag.CanGetAlarmed);
					if (base.Mission.CurrentTime - _lastAttackCallout >= 60)
					{
						MBInformationManager.AddQuickInformation(_robbsAttackCallouts.GetRandomElementInefficiently(), 0, _prisonerAgent.Character);
						_lastAttackCallout = base.Mission.CurrentTime;
					}
				}
			}
		}

		private void SwitchPrisonerFollowingState(bool forceFollow = false)
		{
			// Without forceFollow the state toggles; with it Robb always follows. Expects
			// _prisonerAgent to be set and to have a FollowAgentBehavior in its
			// DailyBehaviorGroup.
			_isPrisonerFollowing = forceFollow || !_isPrisonerFollowing;
			MBTextManager.SetTextVariable("IS_PRISONER_FOLLOWING", _isPrisonerFollowing ? 1 : 0);
			FollowAgentBehavior behavior = _prisonerAgent.GetComponent<CampaignAgentComponent>().AgentNavigator.GetBehaviorGroup<DailyBehaviorGroup>().GetBehavior<FollowAgentBehavior>();
			if (_isPrisonerFollowing)
			{
				_prisonerAgent.SetCrouchMode(isCrouched: false);
				behavior.SetTargetAgent(Agent.Main);
				var flags = _prisonerAgent.GetAgentFlags();
				// While following, Robb cannot be alarmed until a guard comes within
				// PrisonerSwitchToAlarmedDistance.
				_prisonerAgent.SetAgentFlags(flags & ~AgentFlag.CanGetAlarmed);
			}
			else
			{
				behavior.SetTargetAgent(null);
				_prisonerAgent.SetCrouchMode(isCrouched: true);
			}
			// Clears any alarm state in both cases.
			_prisonerAgent.AIStateFlags = Agent.AIStateFlag.None;
		}

		private void CheckGuardSwitchToAlarmState()
		{
			foreach (Agent agent in _guardAgents)
			{
				// Flags are only added here, so a guard that has once been in range stays
				// alarmable. Either the player or Robb triggers this within about 18 units.
				if (base.Mission.MainAgent != null && base.Mission.MainAgent.Position.DistanceSquared(agent.Position) < _alarmRange)
				{
					var flags = agent.GetAgentFlags();
					agent.SetAgentFlags((flags | AgentFlag.CanGetAlarmed) & ~AgentFlag.CanRetreat);
				}
				if (_prisonerAgent != null && _prisonerAgent.Position.DistanceSquared(agent.Position) < _alarmRange)
				{
					var flags2 = agent.GetAgentFlags();
					agent.SetAgentFlags((flags2 | AgentFlag.CanGetAlarmed) & ~AgentFlag.CanRetreat);
				}
			}
		}

		public override InquiryData OnEndMissionRequest(out bool canLeave)
		{
			// Leaving is allowed only when the player is down or no active guard remains; the
			// returned inquiry is always null.
			canLeave = Agent.Main == null || !Agent.Main.IsActive() || _guardAgents.IsEmpty() || _guardAgents.All((Agent x) => !x.IsActive());
			if (!canLeave)
			{
				MBInformationManager.AddQuickInformation(GameTexts.FindText("str_can_not_retreat"));
			}
			return null;
		}

		private void SetTeams()
		{
			// Robb joins the player team, and every guard joins the enemy team.
			base.Mission.PlayerTeam.SetIsEnemyOf(base.Mission.PlayerEnemyTeam, isEnemyOf: true);
			_prisonerAgent.SetTeam(base.Mission.PlayerTeam, isPlayerSide: true);
			if (_companionCharacter != null)
			{
				base.Mission.Agents.First((Agent x) => x.Character == _companionCharacter).SetTeam(base.Mission.PlayerTeam, isPlayerSide: true);
			}
			foreach (Agent agent in _guardAgents)
			{
				agent.SetTeam(base.Mission.PlayerEnemyTeam, isPlayerSide: true);
			}
		}

		/// <summary>
		/// The checks run in order: prisoner dead means fail, player down means fail, otherwise
		/// phase 1 hands on to phase 2 and phase 2 is a success. In phase 2 a missing or inactive
		/// Roose also marks him captured.
		/// </summary>
		protected override void OnEndMission()
		{
			// Robb is removed from the player's accompanying characters if he is listed there.
			if (PlayerEncounter.LocationEncounter.CharactersAccompanyingPlayer.Any((AccompanyingCharacter x) => x.LocationCharacter.Character == _prisonerCharacter))
			{
				PlayerEncounter.LocationEncounter.RemoveAccompanyingCharacter(_prisonerCharacter.HeroObject);
			}
            // The handler and the menu locations are cleared before the quest lookup, so they are
            // reset even when the quest is missing.
            Mission.IsAgentInteractionAllowed_AdditionalCondition -= new Func<bool>(IsAgentInteractionAllowed_AdditionalCondition);
            Campaign.Current.GameMenuManager.NextLocation = null;
			Campaign.Current.GameMenuManager.PreviousLocation = null;

            // Matches the exact type RedWeddingQuest, not subclasses.
            RedWeddingQuest quest = (RedWeddingQuest)Campaign.Current.QuestManager.Quests.FirstOrDefault((QuestBase q) => q.GetType() == typeof(RedWeddingQuest));
			if (quest == null)
			{
				InformationManager.DisplayMessage(new InformationMessage("A fatal error has occurred, Red Wedding quest cannot be completed.", Colors.Red));
				return;
			}
			if (_prisonerAgent?.IsActive() != true)
			{
				quest.CompleteQuestWithFail(new TextObject("{=ROT0yHmyc8R}Robb Stark was killed during your escape and so the objective of the Red Wedding was completed."));
				return;
			}
			if (Mission.MainAgent?.IsActive() != true)
			{
				quest.CompleteQuestWithFail(new TextObject("{=ROTJcJlsanC}You failed to rescue Robb Stark."));
				return;
			}
			if (_phase == 1)
			{
				// Phase 1 only flags the quest for phase two; the quest stays open.
				RedWeddingQuest.TriggerPhaseTwo = true;
				return;
			}
			if (_phase == 2 && _roose?.IsActive() != true)
			{
				quest.RooseCaptured = true;
			}
			quest.CompleteQuestWithSuccess();
		}

		private void UpdateDoorPermission()
		{
			// Only phase 1 changes the doors. There, every town passage prop is active while no
			// guard is alarmed and deactivated while any guard is.
			if (_phase != 1)
				return;

			bool noGuardAlarmed = _guardAgents.IsEmpty() || _guardAgents.All(x => x.CurrentWatchState != Agent.WatchState.Alarmed);
			foreach (UsableMachine item in base.Mission.GetMissionBehavior<MissionAgentHandler>().TownPassageProps)
			{
				if (noGuardAlarmed)
				{
					item.Activate();
				}
				else
				{
					item.Deactivate();
				}
			}
		}

        /// <summary>
        /// Adds no further condition; it returns true every time.
        /// </summary>
        private bool IsAgentInteractionAllowed_AdditionalCondition()
        {
            return true;
        }
    }
}
