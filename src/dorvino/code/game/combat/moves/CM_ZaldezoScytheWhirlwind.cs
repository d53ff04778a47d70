/*
 * Runs the sickle whirlwind while the secondary button stays held. On start it disables stamina
 * regeneration and adds a StaminaRecoveryRate mod keyed by this move's EntityId. Each update
 * drains stamina, scaled by the equipped tool's ore enhancement, and spawns a damager every
 * TimeBetweenDamagers seconds. Cancel and end both restore regeneration and remove the mod under
 * the same key. The move is force-canceled on release, on another button press, at zero stamina,
 * or when the tool is missing or is not the sickle.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	public class CM_ZaldezoScytheWhirlwind : CombatMoveScript
	{
		public float TimeBetweenDamagers = 0.1f;
		public float DrainRate = 5;
		private InputData inputData;
		private uint buttonId;
		private BuffHolder buffHolder;
		private bool updateWhirlwind;
		private float timelapse;
		private CharacterStats stats;
		private PlayerStaminaController staminaController;
		private EnhancementDefinition oreEnhancement;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();

			inputData = sourceEntity.GetComponent<InputData>();
			buttonId = inputData.LastButtonPressedId;
			stats = sourceEntity.GetComponent<CharacterStats>();
			staminaController = sourceEntity.GetComponent<PlayerStaminaController>();

			var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
			if (tool == null)
			{
				// Returning here leaves updateWhirlwind false, so OnUpdate drains nothing and
				// spawns no damagers.
				sourceEntity.GetComponent<ZaldezoCombatMoves>().ForceCancelActiveMove(true);
				return;
			}

			oreEnhancement = Globals.Content.Enhancements.GetById(tool.Data.GetOreEnhancementId());

			if (staminaController)
			{
				staminaController.DisableStaminaRegeneration();
			}

			// RemoveStatMod later uses this key string to find the mod.
			stats.AddStatMod(EntityId.ToString(), Stat.StaminaRecoveryRate, 0, 0);

			updateWhirlwind = true;
		}

		public override void OnUpdate()
		{
			var input = inputData.SecondaryIsPressed;
			var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;

			if (!input || input && inputData.LastButtonPressedId != buttonId || stats.CurrentStamina <= 0 || tool == null || tool != null && tool.Id != "tool_sickle")
			{
				sourceEntity.GetComponent<ZaldezoCombatMoves>().ForceCancelActiveMove(true);
			}

			if (updateWhirlwind == true)
			{
				var drain = DrainRate * oreEnhancement.DamageMods.StaminaCostMultiplier;
				// The drain per frame is DrainRate times the multiplier times frame time; for
				// example, 5 * 1.5 * 0.1 gives 0.75 stamina.
				stats.RecoverStamina(-drain * DorvinoTime.GetElapsedGameTime(sourceEntity));

				timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);
				if (timelapse > TimeBetweenDamagers)
				{
					// The timer is reset to zero rather than reduced, so leftover time is dropped
					// and at most one damager spawns per update.
					timelapse = 0;
					entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
				}
			}
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (animationName == "sickle_whirlwind_loop" && eventName == "Complete")
			{
				// Restarts the loop animation each time it completes.
				StartWhirlwindLoop();
			}

		}

		public override void OnCanceled()
		{
			base.OnCanceled();

			if (staminaController)
			{
				staminaController.EnableStaminaRegeneration();
			}

			Debug.Log("Remove Mod " + EntityId.ToString());
			stats.RemoveStatMod(EntityId.ToString());
			// Stops the drain and damager spawning on later updates.
			updateWhirlwind = false;
		}

		public override void OnCombatMoveEnd()
		{
			base.OnCombatMoveEnd();
			if (staminaController)
			{
				staminaController.EnableStaminaRegeneration();
			}
			Debug.Log("Remove Mod On CM End " + EntityId.ToString());
			stats.RemoveStatMod(EntityId.ToString());
			updateWhirlwind = false;
		}

		private void StartWhirlwindLoop()
		{
			ChangeEntityAnimation("sickle_whirlwind_loop", true);
		}

		private void EndWhirlwindLoop()
		{
			if (staminaController)
			{
				staminaController.EnableStaminaRegeneration();
			}

			stats.RemoveStatMod(EntityId.ToString());
			updateWhirlwind = false;
			ChangeEntityAnimation("ranged_end", false);
		}
	}
}
