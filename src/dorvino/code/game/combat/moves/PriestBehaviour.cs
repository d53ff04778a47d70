/*
 * Controls a Morozko boss whose phases are driven by string triggers and its own events.
 * "postHitch" hides the parent and later adds a scene centre as a camera target. "fight" hides
 * dialogue, enables state, tree, movement and the health bar, and starts the encounter.
 * "allow_passage" lowers extra blockers and vanishes in a puff. On Destroyed, it ends the chapter,
 * sets a quest flag, kills the tracked minions one by one and may award an achievement.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	public enum MorozkoVersion {  MorozkoVersionPass, MorozkoVersionHitched, MorozkoVersionHeart }

	public class MorozkoBehaviour : DorvinoBehaviour, dorvino.code.game.behaviours.dialogue.actors.ITriggeredActor
	{
		public MorozkoVersion MorozkoVersion;
		public GameObject vfxPuff;
		public GameObject DialogueSysRoot;
		public GameObject PostHitchDialogue;

		List<behaviours.CharacterStats> MinionsRoot;
		List<Transform> frostSprites;

		behaviours.CharacterState charState;
		BehaviourTreeOwner behaviourTree;
		engine.UI.ShowBossHealthBarOnStart showBossHealth;
		behaviours.CombatBlockerArena blockerArena;
		CombatEncounter combatEncounter;

		void Start()
		{
			frostSprites = new List<Transform>();

			MinionsRoot = new List<behaviours.CharacterStats>();

			behaviourTree = GetComponent<BehaviourTreeOwner>();
			charState = GetComponent<behaviours.CharacterState>();
			showBossHealth = GetComponent<engine.UI.ShowBossHealthBarOnStart>();
		}

		/// <summary>
		/// Prunes destroyed or zero-willpower entries, walking from the back so that RemoveAt never
		/// shifts unvisited items. For example, three minions with one dead return 2 and leave two
		/// entries in the list.
		/// </summary>
		public int GetMinionsCount()
		{
			if (MinionsRoot == null) return 0;
			for (int i = MinionsRoot.Count - 1; i >= 0; i--)
			{
				if (MinionsRoot[i] == null || MinionsRoot[i].CurrentWillpower <= 0)
				{
					MinionsRoot.RemoveAt(i);
				}
			}
			return MinionsRoot.Count;
		}

		public void AddMinion(GameObject Minion)
		{
			if (MinionsRoot == null)
			{
				MinionsRoot = new List<behaviours.CharacterStats>();
			}
				
			frostSprites.Add(Minion.transform);
			MinionsRoot.Add(Minion.GetComponent<behaviours.CharacterStats>());
		}

		/// <summary>
		/// Each check uses Contains on the first parameter only, so one string can fire several
		/// branches, in the order postHitch, fight, allow_passage.
		/// </summary>
		public void Trigger(params string[] parameters)
		{
			if (parameters[0].Contains("postHitch"))
			{
				StartCoroutine(DelayPostHitch());
			}

			if (parameters[0].Contains("fight"))
			{
				DialogueSysRoot.SetActive(false);
				charState.enabled = true;
				behaviourTree.enabled = true;

				entity.MovementEnable(true);

				Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs { Entity = this.entity, CharStats = this.GetComponent<behaviours.CharacterStats>() });

				entity.MovementEnable(true);

				gameObject.layer = LayerMask.NameToLayer("Enemy");

				StartCombat();
			}

			if (parameters[0].Contains("allow_passage"))
			{
				LowerBlocker();
				Teleport();
			}
		}

		void Teleport()
		{
			vfxPuff.Spawn(this.transform.position);
			transform.parent.gameObject.SetActive(false);
		}

		IEnumerator DelayPostHitch()
		{
			yield return new WaitForEndOfFrame();

			// This coroutine runs on a child of the parent it hides, so the delayed camera step
			// runs on the camera instead.
			ProCamera2D proCamera = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();

			// Looks up a descendant named scene_center; the check below skips the camera step when
			// it is absent.
			var cam_center = PostHitchDialogue.transform.FindDeepChild("scene_center");

			transform.parent.gameObject.SetActive(false);

			if (proCamera && cam_center)
			{
				proCamera.StartCoroutine(AddCameraTargetAfterDelay(proCamera, cam_center));
			}
		}

		private IEnumerator AddCameraTargetAfterDelay(ProCamera2D proCamera, Transform target)
		{
			// Both objects are checked again after the wait, since either may have been destroyed
			// in the meantime.
			yield return new WaitForSeconds(0.5f);
			if (proCamera && target)
			{
				proCamera.AddCameraTarget(target);
			}
		}

		void LowerBlocker()
		{
			// The encounter is cached, and StartCombat shares the same field and lookup under the
			// grandparent.
			if (combatEncounter == null)
			{
				combatEncounter = transform.parent.parent.GetComponentInChildren<combat.CombatEncounter>();
			}

			if (combatEncounter != null)
			{
				foreach (var blocker in combatEncounter.AdditionalBlockers)
				{
					blocker.Lower();
				}
			}
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			if (eventId == DorvinoEvents.Destroyed)
			{
				ActiveChapterEnd();

				SetStoryFlag();

				StartCoroutine(SelfDestructFrozenSprites());

				AwardOnKilledAchievements();
			}
		}

		private void SetStoryFlag()
		{
			DorvinoGame.CurrentGame.Narrative.SetQuestFlag("zaldezo_main_quest", "morozkos_heart", "killed");
		}

		private void AwardOnKilledAchievements()
		{
			// Only the Heart version awards an achievement; Pass and Hitched award nothing.
			switch (this.MorozkoVersion)
			{
				case MorozkoVersion.MorozkoVersionPass:
					break;
				case MorozkoVersion.MorozkoVersionHitched:
					break;
				case MorozkoVersion.MorozkoVersionHeart:
					DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.morozko_dead");
					break;
			}
		}

		public void ActiveChapterEnd()
		{
			// Returns early when no quest state is active, so the chapter end is not attempted.
			if (DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState == null)
				return;

			DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
		}

		void StartCombat()
		{
			if (combatEncounter == null)
			{
				combatEncounter = transform.parent.parent.GetComponentInChildren<combat.CombatEncounter>();
			}

			if (combatEncounter != null)
			{
				combatEncounter.StartNPCCombat(transform);
			}
		}

		IEnumerator SelfDestructFrozenSprites()
		{
			for (int i = 0; i < frostSprites.Count; i++)
			{
				if (frostSprites[i] != null)
				{
					var frostSpriteStats = frostSprites[i].GetComponent<behaviours.CharacterStats>();
					// Skips sprites that are already dead or lack CharacterStats, but still waits
					// 0.3 s after each non-null entry.
					if (frostSpriteStats && !frostSpriteStats.Entity.IsDead)
						frostSpriteStats.ForceKillEnemy();
					yield return new WaitForSeconds(0.3f);
				}
			}
		}
	}
}
