/*
 * Controls the Likho boss. An external "fight" trigger turns on its AI, movement, health bar and
 * encounter. While fighting and alive, it gives off bad luck over time and leaves poison clouds.
 * Hits during its self-buff move stagger it. Its destruction force-kills the rest of the
 * encounter, and a cleared encounter enables the boss dialogue.
 */
using System;
using System.Collections;
using I2.Loc;
using NodeCanvas.BehaviourTrees;
using PixelCrushers.DialogueSystem;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.engine.UI;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	public class LikhoBehaviour : DorvinoBehaviour, ITriggeredActor
	{
		public override void GetReferences()
		{
			base.GetReferences();
			this.initialPos = base.transform.position;
			this.cm = base.GetComponent<CombatMoves>();
			this.stats = base.GetComponent<CharacterStats>();
			this.behaviourTree = base.GetComponent<BehaviourTreeOwner>();
			this.charState = base.GetComponent<CharacterState>();
			this.showBossHealth = base.GetComponent<ShowBossHealthBarOnStart>();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (this.isFighting && this.stats && this.stats.CurrentWillpower > 0f)
			{
				// Bad luck scales with frame time. At 5 per second, a 0.02 second frame awards
				// 0.1.
				GameActions.AwardBadLuck(base.transform.position, this.BadLuckPerSecond * DorvinoTime.GetElapsedGameTime(this.entity));
			}
			if (this.startStench && this.stats && this.stats.CurrentWillpower > 0f)
			{
				// Clouds use the same rule as the ooze trail: a new cloud spawns after moving more
				// than CloudDistance from the last one or after CloudTimer seconds.
				if (Vector2.Distance(this.initialPos, base.transform.position) > this.CloudDistance || this.timelapse > this.CloudTimer)
				{
					GameObject cloud = this.PoisonCloud.Spawn(base.transform.position);
					this.initialPos = base.transform.position;
					this.timelapse = 0f;
					PoisonousCloud poisonousCloud = cloud.GetComponent<PoisonousCloud>();
					if (poisonousCloud)
					{
						// The cloud is tagged with the boss as its source when it has a
						// PoisonousCloud component.
						poisonousCloud.SetCloudSource(this.entity);
					}
				}
				this.timelapse += DorvinoTime.GetElapsedGameTime(this.entity);
			}
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);
			// Event Hit staggers the boss only while its self-buff move is active.
			if (eventId == DorvinoEvents.Hit && this.cm != null && this.cm.ActiveCombatMove != null && this.cm.ActiveCombatMove.Settings.Name == "LikhoBuffSelf")
			{
				this.cm.ExecuteCombatMove("Staggered", "stagger", default(LayerMask), null, true, false);
			}
			if (eventId == DorvinoEvents.Destroyed)
			{
				// Event Destroyed kills every other entity in the encounter; the boss itself is skipped.
				foreach (Entity encounterEntity in this.combatEncounter.GetComponentsInChildren<Entity>())
				{
					if (encounterEntity != this.entity)
					{
						CharacterStats enemyStats = encounterEntity.GetComponent<CharacterStats>();
						if (enemyStats)
						{
							enemyStats.ForceKillEnemy();
						}
					}
				}
			}
		}

		private void OnCombatEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			if (eventId == DorvinoEvents.CombatEncounterCleared)
			{
				// Stopping isFighting ends the bad-luck aura. The cloud trail depends on
				// startStench and willpower instead.
				this.isFighting = false;
				Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EnableBossDialogue, new EnableBossDialogueArgs
				{
					BossEntity = this.entity,
					MovementType = BossMovementType.Run,
					room = DorvinoRoom.GetParentRoom(base.transform)
				});
			}
		}

		public void IncreaseDamageLevel()
		{
			this.BossPhase++;
			SkeletonAnimation skeletonAnimation = base.GetComponent<SkeletonAnimation>();
			// BossPhase starts at 1, so the first call moves to phase 2 and the second skin. Any
			// phase outside 1 to 3, such as 4, falls back to the first skin.
			switch (this.BossPhase)
			{
			case 1:
				skeletonAnimation.skeleton.SetSkin("damage_level1");
				return;
			case 2:
				skeletonAnimation.skeleton.SetSkin("damage_level2");
				return;
			case 3:
				skeletonAnimation.skeleton.SetSkin("damage_level3");
				return;
			default:
				skeletonAnimation.skeleton.SetSkin("damage_level1");
				return;
			}
		}

		public void Trigger(params string[] parameters)
		{
			if (parameters[0].Contains("fight"))
			{
				this.charState.enabled = true;
				this.behaviourTree.enabled = true;
				this.entity.MovementEnable(true);
				this.stats.GodMode = false;
				Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs
				{
					Entity = this.entity,
					CharStats = base.GetComponent<CharacterStats>()
				});
				// The layer moves to Enemy only now, when the fight starts.
				base.gameObject.layer = LayerMask.NameToLayer("Enemy");
				this.startStench = true;
				this.combatEncounter = DorvinoRoom.GetComponentInSameRoom<CombatEncounter>(base.transform);
				if (this.combatEncounter)
				{
					// The subscription lets OnCombatEvent see the encounter being cleared.
					this.combatEncounter.Entity.RegisterForEvents(new Entity.EntityEvent(this.OnCombatEvent));
					this.combatEncounter.StartCombat();
				}
				this.isFighting = true;
				this.StartDialogueSysRoot.SetActive(false);
			}
			// All three spellings of disappear are accepted.
			if (parameters[0].Contains("disappear") || parameters[0].Contains("dissappear") || parameters[0].Contains("dissapear"))
			{
				// A new delegate to the same method and target compares equal, so this removes the
				// subscription made for the fight.
				this.combatEncounter.Entity.UnregisterFromEvents(new Entity.EntityEvent(this.OnCombatEvent));
				this.entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
				{
					AnimationName = "disappear",
					Loop = false,
					DoNothingIfSameAnimation = true
				});
			}
		}

		private IEnumerator DelayedDialogueDisabling()
		{
			yield return new WaitForEndOfFrame();
			this.StartDialogueSysRoot.SetActive(false);
			yield break;
		}

		public void SetNextPhase()
		{
		}

		public int BossPhase = 1;

		public float CloudTimer = 2f;

		public float CloudDistance = 2f;

		private string UniqueName = "LikhoBehaviour";

		public GameObject StartDialogueSysRoot;

		public GameObject PoisonCloud;

		public float BadLuckPerSecond;

		private Vector2 initialPos;

		private float timelapse;

		private CombatMoves cm;

		private CharacterStats stats;

		private CharacterState charState;

		private BehaviourTreeOwner behaviourTree;

		private ShowBossHealthBarOnStart showBossHealth;

		private CombatEncounter combatEncounter;

		private bool startStench;

		private bool isFighting;
	}
}
