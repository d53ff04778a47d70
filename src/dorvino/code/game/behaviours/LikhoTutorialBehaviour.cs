/*
 * Runs the tutorial fight with Likho. A "fight" trigger finds the player actor and starts combat.
 * The fight ends in a cutscene when CombatDuration passes in the player's game time or when the
 * hit count is reached. Ending the fight disables the boss and halts the player. During the
 * cutscene fade the player is moved to a spawn point and loses god mode, and the cutscene's end
 * awards an achievement and resumes gameplay.
 */
using System;
using System.Collections;
using NodeCanvas.BehaviourTrees;
using PixelCrushers.DialogueSystem;
using static dorvino.code.game.Strings;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	/// <summary>
	/// Tutorial fight that ends in a cutscene after CombatDuration seconds or after HitsCountOnZaldezo
	/// hits, whichever comes first.
	/// </summary>
	public class LikhoTutorialBehaviour : DorvinoBehaviour, ITriggeredActor
	{
		public override void GetReferences()
		{
			base.GetReferences();
			this.stats = base.GetComponent<CharacterStats>();
			this.behaviourTree = base.GetComponent<BehaviourTreeOwner>();
			this.charState = base.GetComponent<CharacterState>();
			this.cm = base.GetComponent<CombatMoves>();
			this.move = base.GetComponent<MovementData>();
		}

		private void Update()
		{
			// The timer uses the player's elapsed game time, so playerEntity must have been set by
			// the fight trigger.
			if (this.combatStarted)
			{
				this.timelapse += DorvinoTime.GetElapsedGameTime(this.playerEntity);
				if (this.timelapse >= this.CombatDuration)
				{
					this.GoToCutscene();
					return;
				}
			}
			else if (this.move)
			{
				// Until the fight starts, the boss faces left on every frame.
				this.move.Facing.Set(-1f, 0f);
			}
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			if (eventId == DorvinoEvents.HasHitOther && this.combatStarted)
			{
				this.currentHitNo++;
				// The test is for equality and GoToCutscene clears combatStarted, so only the
				// exact hit count ends the fight, and it does so once.
				if (this.currentHitNo == this.HitsCountOnZaldezo)
				{
					this.GoToCutscene();
				}
			}
		}

		public void Trigger(params string[] parameters)
		{
			if (parameters[0].Contains("fight"))
			{
				// Requires the Dialogue System to have an actor registered as "Zaldezo".
				Transform registeredActorTransform = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("Zaldezo");
				this.playerEntity = registeredActorTransform.GetComponent<Entity>();
				this.StartDialogueSysRoot.SetActive(false);
				this.charState.enabled = true;
				this.behaviourTree.enabled = true;
				this.entity.MovementEnable(true);
				base.gameObject.layer = LayerMask.NameToLayer("Enemy");
				this.combatStarted = true;
				return;
			}
			if (parameters[0].Contains("knives"))
			{
				this.entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
				{
					AnimationName = "polish_knives",
					Loop = true,
					DoNothingIfSameAnimation = true
				});
			}
		}

		private IEnumerator CutsceneFadeOutRoutine()
		{
			yield return null;
			LevelRuntime.PlaceEntityAtSpawnPoint(this.playerEntity, this.SpawnPointOnEndCutscene);
			CharacterStats playerStats = Globals.Instance.CurentGameState.GetPlayer(0).Entity.GetComponent<CharacterStats>();
			playerStats.GodMode = false;
			yield break;
		}

		private void DorvinoDirector_CutsceneFinished()
		{
			DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.one_handed_blacksmith");
			DorvinoGame.Director.StartGameplay(true);
		}

		private void DisableLickho()
		{
			this.charState.enabled = false;
			this.behaviourTree.enabled = false;
			this.entity.MovementEnable(false);
			this.cm.ForceCancelActiveMove(false);
		}

		private void GoToCutscene()
		{
			// Clearing combatStarted first keeps both the timer and the hit counter from starting
			// the cutscene again.
			this.combatStarted = false;
			this.DisableLickho();
			Entity player = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
			if (player)
			{
				ZaldezoCombatMoves combatMoves = player.GetComponent<ZaldezoCombatMoves>();
				// Buffered moves are flushed before the active move is cancelled, so no queued
				// attack fires once the cutscene begins.
				combatMoves.FlushBufferedMoves();
				combatMoves.ForceCancelActiveMove(true);
				player.PostSelfEvent(DorvinoEvents.HammerReturned, null);
				MovementData movementData = player.GetComponent<MovementData>();
				movementData.StopMovement();
			}
			if (string.IsNullOrEmpty(this.EndingCutsceneId))
			{
				// An empty id falls back to the tutorial cutscene.
				this.EndingCutsceneId = "cutscene_tutorial_likho";
			}
			RaltenexEndCutsceneOptions options = new RaltenexEndCutsceneOptions
			{
				callbackOnEnd = new RaltenexCutsceneCallback(this.DorvinoDirector_CutsceneFinished),
				routineDuringFadeout = this.CutsceneFadeOutRoutine(),
				nextState = GameDirectorState.Gameplay,
				nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame
			};
			DorvinoGame.Director.DoDialogueCutscene(this.EndingCutsceneId, options);
		}

		public string EndingCutsceneId;

		public GameObject StartDialogueSysRoot;

		public int HitsCountOnZaldezo = 5;

		[DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
		public string SpawnPointOnEndCutscene;

		public float CombatDuration = 120f;

		private CharacterState charState;

		private BehaviourTreeOwner behaviourTree;

		private CharacterStats stats;

		private CombatMoves cm;

		private MovementData move;

		private int currentHitNo;

		private Entity playerEntity;

		private float timelapse;

		private bool combatStarted;
	}
}
