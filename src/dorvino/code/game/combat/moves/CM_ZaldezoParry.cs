/*
 * Holds a shield. On start it tags the entity with shield, and with deflect while the Deflecting
 * state is active. It also pauses stamina regeneration and adds a stamina-recovery stat mod keyed
 * by the entity id. Each update replays the current animation, lowers the shield when the end
 * conditions or a button release call for it, adapts movement for a bronze-ore tool, and may turn
 * the block into a shield dash according to DashInputType. OnCombatMoveEnd and OnCanceled both
 * undo the tags, the stat mod and the regeneration pause.
 */
using Cysharp.Text;
using FMODUnity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoParry : CombatMoveScript
	{
		// Animations
		[Header("Animations")]
		public string             StartAnim;
		public string             LoopAnim;
		public string             EndAnim;

		// Shield Dash
		[Header("Shield Dash")]
		[Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
		public string             TargetCombatMove;

		/// <summary>
		/// Chooses the dash trigger: releasing during the start animation, pressing again during
		/// the end animation, or shield hit events.
		/// </summary>
		public DashInputType DashInputType;
		[EventRef]
		public string				ShieldLowerSfx = string.Empty;

		public string             ShiedParryStart = "shield_parry_start";
		public string				ShiedParryEnd = "shield_parry_end";

		public LayerMask	ShieldDashLayerMask;

		// Moving
		[Header("Shield Movement")]
		public AnimationCurve		NewAnimationCurve;
		public float				NewSpeedScale = 1f;

		// Data
		private InputData			inputData;
		private uint				buttonId;
		private CharacterState		charState;
		private CharacterStats		stats;
		private CombatMoves			cm;
		/// <summary>
		/// Set once a dash is requested and cleared nowhere here, so the release and end checks
		/// stop acting after that point.
		/// </summary>
		private bool				isDuringDash = false;
		private EnhancementDefinition oreEnhancement;
		private PlayerStaminaController staminaController;
		private bool				isMovingWithShield = false;
		private MovementData		zaldezoMD;
		private ZaldezoCombatMoves zaldezoCombatMoves;


		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			inputData	= sourceEntity.GetComponent<InputData>();
			buttonId	= inputData.LastButtonPressedId;
			charState	= sourceEntity.GetComponent<CharacterState>();
			cm			= sourceEntity.GetComponent<CombatMoves>();
			stats		= sourceEntity.GetComponent<CharacterStats>();
			zaldezoMD		= sourceEntity.GetComponent<MovementData>();
			zaldezoCombatMoves = sourceEntity.GetComponent<ZaldezoCombatMoves>();

			Weapon equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
			if(equippedTool == null)
			{
				// Without a tool the move is force-cancelled and the stamina setup below is
				// skipped.
				zaldezoCombatMoves.ForceCancelActiveMove(true);
			}
			else
			{
				oreEnhancement = Globals.Content.Enhancements.GetById(equippedTool.Data.GetOreEnhancementId());
				staminaController = sourceEntity.GetComponent<PlayerStaminaController>();
				if( staminaController )
				{
					staminaController.DisableStaminaRegeneration();
				}
				// Keyed by the entity id, so RemoveStatMod with the same key in OnCombatMoveEnd
				// and OnCanceled takes it away again.
				stats.AddStatMod(EntityId.ToString(), Stat.StaminaRecoveryRate, 0, 0);
			}

			EnableShield(true);
			if(charState.HasActiveState(LifecycleState.Deflecting))
			{
				EnableDeflect(true);
			}
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if(animationName == StartAnim && eventName == "Complete")
			{
				StartLoop();

				// Deflect is tagged only during the start animation: it is added at move start and
				// removed as soon as that animation completes.
				if(charState.HasActiveState(LifecycleState.Deflecting))
				{
					EnableDeflect(false);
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
			sourceEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
			HandleEndCMConditions();
			HandleBronzeOreCartwheel();
			HandleShieldDashRequests();

			if(DashInputType == DashInputType.DashInputTypeOnParry &&
				charState.HasActiveState(LifecycleState.ShieldDashing) && cm && cm.ActiveCombatMove != null && cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
			{
				// Hit events are drained only while the ShieldDashing state is active and this
				// move is still the active TargetCombatMove; each one processed requests a dash.
				Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.IvansShieldWasHit, "CM_ZaldezoParry", HandleParryEvent);
			}
		}

		private void EndLoop()
		{
			// Several checks call this every frame, so it returns once the end animation is
			// playing or a dash is under way, instead of restarting the end animation.
			if(state.CurrentAnimationName == EndAnim || isDuringDash || state.CurrentAnimationName == "shield_dash")
			{
				return;
			}

			ChangeEntityAnimation(EndAnim, false);
		}

		private void EnableShield(bool enabled)
		{
			string combatTag = "shield";
			if (enabled)
			{
				sourceEntity.AddTag(combatTag);
			}
			else
			{
				sourceEntity.RemoveTag(combatTag);
			}
		}

		private void EnableDeflect(bool enabled)
		{
			string combatTag = "deflect";
			if(enabled)
			{
				sourceEntity.AddTag(combatTag);
			}
			else
			{
				sourceEntity.RemoveTag(combatTag);
			}
		}

		public override void OnCanceled()
		{
			base.OnCanceled();

			if(staminaController)
				staminaController.EnableStaminaRegeneration();
		
			stats.RemoveStatMod(EntityId.ToString());
			EnableShield(false);
			EnableDeflect(false);
		}

		public override void OnCombatMoveEnd()
		{
			DorvinoAudioHelper.TryPlaySoundWithID(ShieldLowerSfx, sourceEntity.gameObject);

			base.OnCombatMoveEnd();

			if(staminaController)
				staminaController.EnableStaminaRegeneration();
		
			stats.RemoveStatMod(EntityId.ToString());

			EnableShield(false);
			EnableDeflect(false);
		}

		private void ShieldDashRequested()
		{
			// Switches to the Zaldezo Shield Dash move under SecondaryAttack with a forced cancel;
			// the flag keeps EndLoop from lowering the shield meanwhile.
			isDuringDash = true;
			sourceEntity.PostSelfEvent(DorvinoEvents.CombatMoveRequested, new ZaldezoCombatMoveChangingEventArgs() { CombatMoveAction = "SecondaryAttack", CombatMoveName = "Zaldezo Shield Dash", ForceCancelCurrentMove = true });
		}

		private void HandleEndCMConditions()
		{
			Weapon equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
			// The shield stays up only while a tool with id tool_cartwheel is equipped and stamina
			// is above zero; for example, stamina reaching 0 ends the block.
			if(equippedTool != null && stats.CurrentStamina > 0 &&
				equippedTool != null && equippedTool.Id == "tool_cartwheel")
				return;

			EndLoop();
		}

		private void HandleBronzeOreCartwheel()
		{
			// Skipped while the parry start or end animation plays, so neither the speed override
			// nor the move/loop swap touches them.
			if(DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null &&
				DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Data.OreId == "ore_bronze" &&
				zaldezoCombatMoves.ActiveCombatMove.State.CurrentAnimationName != "shield_parry_end" &&
				zaldezoCombatMoves.ActiveCombatMove.State.CurrentAnimationName != "shield_parry_start")
			{
				zaldezoCombatMoves.ActiveCombatMove.Settings.Speed.Curve = NewAnimationCurve;
				zaldezoCombatMoves.ActiveCombatMove.Settings.Speed.InputScale = NewSpeedScale;

				// The flag makes the animation change only on a transition between standing still
				// and moving, not every frame.
				if(zaldezoMD.DesiredSpeed != Vector2.zero && !isMovingWithShield)
				{
					isMovingWithShield = true;
					ChangeEntityAnimation("shield_parry_move", true);
				}
				else if(zaldezoMD.DesiredSpeed == Vector2.zero && isMovingWithShield)
				{
					isMovingWithShield = false;
					ChangeEntityAnimation("shield_parry_loop", true);
				}
			}
		}

		private void HandleShieldDashRequests()
		{
			bool isPressed = inputData.SecondaryIsPressed;
			switch(DashInputType)
			{
				case DashInputType.DashInputTypeOnRelease:
				{
					// Released, or another button pressed since the block began.
					if( !isPressed || (isPressed && buttonId != inputData.LastButtonPressedId) )
					{
						// A release while still in the parry start animation becomes a dash when
						// ShieldDashing is active; a later release just lowers the shield.
						if( charState.HasActiveState(LifecycleState.ShieldDashing) && !isDuringDash && state.CurrentAnimationName == ShiedParryStart)
						{
							ShieldDashRequested();
						}
						else if( !isDuringDash )
						{
							EndLoop();
						}
					}
					break;
				}
				case DashInputType.DashInputTypeOnDoubleTap:
				{
					if((!isPressed && !isDuringDash) || (isPressed && buttonId != inputData.LastButtonPressedId && !isDuringDash))
					{
						EndLoop();
					}

					// A fresh secondary press while the end animation plays turns the lowering
					// into a dash.
					if( inputData.SecondaryIsDown && charState.HasActiveState(LifecycleState.ShieldDashing) && !isDuringDash &&
						state.CurrentAnimationName == ShiedParryEnd )
					{
						ShieldDashRequested();
					}
					break;
				}
				case DashInputType.DashInputTypeOnParry:
				{
					// Here a release only lowers the shield; dashes come from the hit events
					// processed in OnUpdate.
					if((!isPressed && !isDuringDash) || (isPressed && buttonId != inputData.LastButtonPressedId && !isDuringDash))
					{
						EndLoop();
					}
					break;
				}
			}
		}

		private void HandleParryEvent(DorvinoEventArgs eventArgs)
		{
			ShieldDashRequested();
		}
	}
}
