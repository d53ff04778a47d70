/*
 * Starts either a dig or an underground stint when the shovel move begins. If an entity carrying
 * DiggingTargetTag is within DiggingRadius, it launches the ZaldezoDigg move and hands that entity
 * to it. Otherwise it disables stamina regeneration and adds a stamina recovery mod keyed by
 * EntityId. After StartAnim completes, it moves the player onto the Underground layer, posts an
 * Underground event and force-cancels nearby enemy moves. Releasing the button, pressing another,
 * running out of stamina or switching away from the shovel plays EndAnim and returns the player to
 * the Player layer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	/// <summary>
	/// Either hands off to the ZaldezoDigg move when a dig site is within DiggingRadius, or goes
	/// underground and drains stamina while the secondary button is held.
	/// </summary>
	internal class CM_ZaldezoShovel : CombatMoveScript
	{
		public string StartAnim;
		public string LoopAnim;
		public string EndAnim;

		[DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
		public string AnimEventUnderground;

		[Header("Digging Feature")]
		public LayerMask DiggingLayerMask = default;
		public string DiggingTargetTag;

		public float DrainRate = 5;
		public float DiggingRadius = 1;

		private InputData inputData;
		private uint buttonId;
		private Collider2D[] hits;
		private CharacterStats stats;
		private EnhancementDefinition oreEnhancement;
		private PlayerStaminaController staminaController;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();

			inputData = sourceEntity.GetComponent<InputData>();
			// Records the starting button; OnUpdate ends the loop once LastButtonPressedId differs
			// from it.
			buttonId = inputData.LastButtonPressedId;
			stats = sourceEntity.GetComponent<CharacterStats>();

			if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTool == null)
			{
				sourceEntity.GetComponent<ZaldezoCombatMoves>().ForceCancelActiveMove(true);
				return;
			}

			var targetEntity = CheckIfNearDiggSite();

			if (targetEntity != null)
			{
				var moves = sourceEntity.GetComponent<ZaldezoCombatMoves>();
				// The dig move's CM_Digg is read from ActiveCombatMove straight after this call
				// and given the found site.
				moves.ExecuteCombatMove("ZaldezoDigg", "shovel_dig", default(LayerMask), null, true, false);
				var digMove = moves.ActiveCombatMove.GetComponent<CM_Digg>();
				digMove.TargetEntity = targetEntity;
			}
			else
			{
				// Only this branch sets oreEnhancement and staminaController, which OnUpdate and
				// the cleanup methods read.
				oreEnhancement = Globals.Content.Enhancements.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Data.GetOreEnhancementId());

				staminaController = sourceEntity.GetComponent<PlayerStaminaController>();
				if (staminaController)
				{
					staminaController.DisableStaminaRegeneration();
				}

				stats.AddStatMod(EntityId.ToString(), Stat.StaminaRecoveryRate, 0, 0);

			}
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (animationName == StartAnim && eventName == "Complete")
			{
				StartLoop();
				ShouldEnterUnderground(true);
			}
		}

		private void ShouldEnterUnderground(bool shouldEnter)
		{
			var evtData = new UndergroundEventArgs()
			{
				Enabled = shouldEnter,
			};

			// The event is posted both on entering and on leaving, and Enabled tells listeners
			// which one it is.
			sourceEntity.PostSelfEvent(DorvinoEvents.Underground, evtData);

			if (shouldEnter)
			{
				CancelEnemiesAttacks();
			}

			// Leaving always sets the Player layer, not whatever layer the entity had before.
			sourceEntity.gameObject.layer = !shouldEnter ? LayerMask.NameToLayer("Player") : LayerMask.NameToLayer("Underground");
		}

		private void CancelEnemiesAttacks()
		{
			int enemyCount;
			// Only enemies within 10 units that match targetMask are considered.
			int detectionRange = 10;
			var hits = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, detectionRange, (int)targetMask, out enemyCount);

			for (int i = 0; i < enemyCount; i++)
			{
				var target = hits[i];
				var enemyMoves = target.GetComponent<CombatMoves>();
				// Moves flagged as summoning or IgnoreShovelCancel keep running; every other
				// active move is canceled, with false passed to ForceCancelActiveMove.
				if (enemyMoves && enemyMoves.ActiveCombatMove && !enemyMoves.ActiveCombatMove.Settings.SummoningCM && !enemyMoves.ActiveCombatMove.Settings.IgnoreShovelCancel)
				{
					enemyMoves.ForceCancelActiveMove(false);
				}
			}
		}

		private void StartLoop()
		{
			ChangeEntityAnimation(LoopAnim, true);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			var input = inputData.SecondaryIsPressed;

			// Stamina drains only on frames where UserInputDetected is true, at DrainRate times
			// the ore enhancement's stamina cost multiplier per second of game time.
			if (inputData.UserInputDetected)
			{
				var drain = DrainRate * oreEnhancement.DamageMods.StaminaCostMultiplier;
				stats.RecoverStamina(-drain * DorvinoTime.GetElapsedGameTime(sourceEntity));
			}

			var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;

			// Ends the loop on release, on a different button, at zero stamina, or when the tool
			// is not tool_shovel; EndLoop is called on every frame where this holds.
			if (!input || input && buttonId != inputData.LastButtonPressedId || stats.CurrentStamina <= 0 || tool == null || tool != null && tool.Id != "tool_shovel")
			{
				EndLoop();
			}
		}

		public void EndLoop()
		{
			// This guard makes EndLoop repeatable: once EndAnim is playing, further calls from
			// OnUpdate, OnCanceled or OnCombatMoveEnd do nothing.
			if (state.CurrentAnimationName == null || state.CurrentAnimationName == EndAnim)
			{
				return;
			}

			ShouldEnterUnderground(false);
			ChangeEntityAnimation(EndAnim, false);
		}

		private Entity CheckIfNearDiggSite()
		{
			if (hits == null)
			{
				// use 10 hits here for cases where we might be near more than one site
				// there should be no performance concerns as this is not expected to run every frame
				hits = new Collider2D[10];
			}

			// At most 10 colliders are collected; the loop below checks only the slots
			// filled by this call.
			var hitCount = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, DiggingRadius, hits, DiggingLayerMask);

			if (hitCount == 0)
			{
				return null;
			}

			for (int i = 0; i < hitCount; i++)
			{
				var hit = hits[i];
				if (hit == null)
				{
					continue;
				}

				var target = hit.GetComponent<Entity>();

				// Returns the first tagged entity, in the order OverlapCircleNonAlloc filled the
				// buffer.
				if (target && target.HasTag(DiggingTargetTag))
				{
					return target;
				}
			}

			return null;
		}

		public override void OnCanceled()
		{
			base.OnCanceled();

			if (staminaController)
			{
				staminaController.EnableStaminaRegeneration();
			}

			// Regeneration and the mod are restored here regardless of EndLoop's guard, which may
			// skip the animation change.
			stats.RemoveStatMod(EntityId.ToString());

			EndLoop();
		}

		public override void OnCombatMoveEnd()
		{
			base.OnCombatMoveEnd();

			if (staminaController)
			{
				staminaController.EnableStaminaRegeneration();
			}

			stats.RemoveStatMod(EntityId.ToString());

			EndLoop();
		}
	}
}
