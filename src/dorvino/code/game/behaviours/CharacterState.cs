/*
 * Tracks a character's lifecycle as a bit set of active states, limited by a designer-set bit set
 * of allowed states, and enters or leaves those states in response to self events and per-frame
 * timers. OnSelfEvent routes each incoming event to a handler that adds or removes flags and may
 * also cancel combat moves, switch animations or toggle the AI and input components. OnUpdate then
 * advances the timed states (fear, stun, pushback, charged, tired, invisibility) and finally picks
 * idle or running from the desired speed. Flag changes go through AddStates, RemoveStates or
 * SetState, which keep the entity's stunned, staggered and dead flags in step. Death, revive and
 * pushback share the "vfx_pushback" child effect and the AI component toggles.
 */
using UnityEngine;
using System;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using Pathfinding;
using Spine.Unity;
using Spine;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.engine.systems;
using dorvino.code.engine.unityextensions;
using dorvino.code.game.scriptable_objects;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using dorvino.code.game.behaviours.dialogue;

namespace dorvino.code.game.behaviours
{
	/// <summary>
	/// The pushback and stun updates use movementData without a null check, so a character that can
	/// enter those states needs a MovementData beside this component.
	/// </summary>
	public class CharacterState : DorvinoBehaviour
	{

		[Header("Idle")]
		[SpineAnimation]
		public string IdleAnimation = "idle";

		[SpineAnimation]
		[Header("Death")]
		public string DeathAnimation = "death";


		[Header("Visual Effects")]
		public GameObject PushbackVFX;

		[Header("Death Dialogue")]
		public bool HasDeathDialogueOption;
		/// <summary>
		/// Read only when HasDeathDialogueOption is set; then OnDeath plays the looping "wounded"
		/// animation instead of posting EnableBossDialogue.
		/// </summary>
		public bool DelayDeathDialogueDeathTrigger;

		[Header("Boss Dialogue Movement Type")]
		public BossMovementType MovementType;


		// received when a character has died and has revived
		DeathReviveType lastReviveType = DeathReviveType.RevivedByMagic;


		// character available and active states
		[EnumFlag]
		[Header("States")]
		public LifecycleState AvailableStates;
		/// <summary>
		/// Only some handlers check AvailableStates before adding a flag; Dodging, Deflecting,
		/// Flying, Blinded, Underground, Invisible and Attacking are added whatever AvailableStates
		/// holds.
		/// </summary>
		public LifecycleState State { get; private set; }


		// attack
		CombatMoves combatMoves;

		// movent
		protected MovementData movementData;

		/// <summary>
		/// Optional; every use here is guarded, and the stat mirrors (underground, invisible,
		/// hurtbox) are skipped when it is absent.
		/// </summary>
		CharacterStats characterStats;


		// stun
		float timelapseStun;
		/// <summary>
		/// A stun with a duration of zero or less is never ended by the timer in UpdateStunState;
		/// it only ends through RemoveStunState.
		/// </summary>
		float stunDuration;

		// pushback
		Vector2 pushbackDirection;
		/// <summary>
		/// Already scaled by the weight factor when the push starts; pushbackCurrentDistance counts
		/// up toward it frame by frame.
		/// </summary>
		float pushbackTotalDistance;
		float pushbackCurrentDistance;
		float pusherWeight;
		ScaledCurve pushbackCurve;

        AudioEventInstance pushbackSoundEvent;

		/// <summary>
		/// The weight factor is divided by this while the "ZaldezoSecondaryShield" move runs; a
		/// factor of 1.5 becomes 0.5, so the push covers a third of its usual distance.
		/// </summary>
		const float SHIELD_PUSHBACK_WEIGHT_MOD = 3;


		// invisibility
		float invisibilityElapsed;
		/// <summary>
		/// invisibilityElapsed counts up from zero, and the invisible state ends once it reaches
		/// this value.
		/// </summary>
		float invisibilityDuration;

		// charged
		float chargedTimer;

		// tired
		float tiredTimer;

		/// <summary>
		/// Caches the sibling components; the handlers treat all three as optional except where
		/// noted.
		/// </summary>
		public override void GetReferences()
        {			
			base.GetReferences();
			combatMoves = GetComponent<CombatMoves>();
			movementData = GetComponent<MovementData>();
			characterStats = GetComponent<CharacterStats>();
		}

		/// <summary>
		/// SetState replaces the whole flag set, so the character starts with Idle as its only
		/// active state.
		/// </summary>
		public override void Initialize()
        {
			base.Initialize();
			SetState(LifecycleState.Idle);
		}

		/// <summary>
		/// The timed states update before CheckIdleRunStates, so a stun or pushback that expires
		/// this frame no longer blocks the idle or run choice.
		/// </summary>
		public override void OnUpdate()
		{
			base.OnUpdate();
			UpdateAfraidState();
			UpdateStunState();
			UpdatePushbackState();
			UpdateChargedState();
			UpdateTiredState();
			UpdateInvisibilityState();
			CheckIdleRunStates();
		}

		/// <summary>
		/// With a nonzero DesiredSpeed while already Running, the running handler gets false and
		/// only replays the run animation without touching flags. With zero speed it switches to
		/// Idle only if Idle is not already set.
		/// </summary>
		private void CheckIdleRunStates()
		{
			if (!movementData)
				return;
			Vector2 dir = movementData.DesiredSpeed;
			var cancelStates = LifecycleState.Dead | LifecycleState.Attacking | LifecycleState.Stunned
				| LifecycleState.PushedBack | LifecycleState.FocusedPushback;
			// This mask overload is true if any one of the listed bits is set, unlike
			// HasActiveState, which needs all of them.
			if (HasAnyActiveState(cancelStates))
				return;
			if (dir != Vector2.zero)
				CharacterUpdateRunningHandler(!HasActiveState(LifecycleState.Running));
			if (dir == Vector2.zero && !HasActiveState(LifecycleState.Idle))
				CharacterHasStoppedHandler();
		}

		/// <summary>
		/// FlashRequested and FocusedPushbackEvent are accepted but do nothing here; the focused
		/// pushback state is entered through PushbackEvent with the Focused type.
		/// </summary>
		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);
			switch (eventId)
			{
				case DorvinoEvents.CombatMoveStarted:
					CombatMoveStartedHandler(eventArgs);
					break;
				case DorvinoEvents.CombatMoveEnded:
					CombatMoveEndedHandler(eventArgs);
					break;
				case DorvinoEvents.HurtboxChanged:
					HurtboxChangedHandler(eventArgs);
					break;
				case DorvinoEvents.CollidersChanged:
					CollidersChangedHandler(eventArgs);
					break;
				case DorvinoEvents.StunnedEvent:
					StunEventHandler(eventArgs);
					break;
				case DorvinoEvents.RemoveStunState:
					OnRemoveStun(eventArgs);
					break;
				case DorvinoEvents.PushbackEvent:
					PushbackEventHandler(eventArgs);
					break;
				case DorvinoEvents.InvisibilityEnabled:
					OnInvisibilityEnabled(eventArgs);
					break;
				case DorvinoEvents.Underground:
					OnUndergroundEnabled(eventArgs);
					break;
				case DorvinoEvents.FearedEvent:
					FearedHandler(eventArgs);
					break;
				case DorvinoEvents.StartDodge:
					StartDodgeHandler(eventArgs);
					break;
				case DorvinoEvents.EndDodge:
					EndDodgeHandler(eventArgs);
					break;
				case DorvinoEvents.Hit:
					OnHit(eventArgs);
					break;
				case DorvinoEvents.StartDeflecting:
					StartDeflectingHandler(eventArgs);
					break;
				case DorvinoEvents.EndDeflecting:
					EndDeflectingHandler(eventArgs);
					break;
				case DorvinoEvents.AddShieldDash:
					AddShieldDashHandler(eventArgs);
					break;
				case DorvinoEvents.StartBlinded:
					StartBlindedHandler(eventArgs);
					break;
				case DorvinoEvents.EndBlinded:
					EndBlindedHandler(eventArgs);
					break;
				case DorvinoEvents.TiredStarted:
					TiredStartedHandler(eventArgs);
					break;
				case DorvinoEvents.ChargedStarted:
					ChargedStartedHandler(eventArgs);
					break;
				case DorvinoEvents.StartFlying:
					StartFlyingHandler(eventArgs);
					break;
				case DorvinoEvents.EndFlying:
					EndFlyingHandler(eventArgs);
					break;
				case DorvinoEvents.ParryableEvent:
					ParryableHandler(eventArgs);
					break;
				case DorvinoEvents.FlashRequested:
					break;
				case DorvinoEvents.FocusedPushbackEvent:
					break;
				case DorvinoEvents.StaggeredEvent:
					StaggerHandler(eventArgs);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The args are cast without a type check, so the Parryable event must carry
		/// ParryableEventArgs.
		/// </summary>
		private void ParryableHandler(DorvinoEventArgs eventArgs)
        {
			if(!HasAvailableState(LifecycleState.Parryable))
            {
				return;
			}

			var parryableArgs = eventArgs as ParryableEventArgs;
			if(parryableArgs.Enabled)
			{
				AddStates(LifecycleState.Parryable);
			}
			else
			{
				RemoveStates(LifecycleState.Parryable);
			}
        }

		/// <summary>
		/// While Afraid, UpdateAfraidState disables the behaviour tree and player controller each
		/// frame; leaving fear re-enables the AI set unless the character has died meanwhile.
		/// </summary>
		private void FearedHandler(DorvinoEventArgs eventArgs)
        {
			if (!HasAvailableState(LifecycleState.Afraid))
				return;
			var fearedArgs = eventArgs as FearedEventArgs;
			if (fearedArgs.Enabled)
			{
				AddStates(LifecycleState.Afraid);
			}
			else
			{
				RemoveStates(LifecycleState.Afraid);				
				if (!HasActiveState(LifecycleState.Dead))
                    EnableAIComponents();
			}
        }

		/// <summary>
		/// Dodging is added even if it is not among AvailableStates; an active pushback is cleared
		/// first through RemovePushedBackState, which also re-enables AI unless stunned.
		/// </summary>
		private void StartDodgeHandler(DorvinoEventArgs eventArg)
        {
			if (HasActiveState(LifecycleState.PushedBack))
				RemovePushedBackState(); // this is done because, apparently, if you fight a wisp and roll, then you can constantly pushback him and avoid damage...
			AddStates(LifecycleState.Dodging);
        }

		private void EndDodgeHandler(DorvinoEventArgs eventArg)
        {
			RemoveStates(LifecycleState.Dodging);
		}

		private void StartDeflectingHandler(DorvinoEventArgs eventArg)
		{
			AddStates(LifecycleState.Deflecting);
		}

		private void EndDeflectingHandler(DorvinoEventArgs eventArg)
		{
			RemoveStates(LifecycleState.Deflecting);
		}

		private void StartFlyingHandler(DorvinoEventArgs eventArg)
		{
			AddStates(LifecycleState.Flying);			
		}

		private void EndFlyingHandler(DorvinoEventArgs eventArg)
		{
			RemoveStates(LifecycleState.Flying);
		}

		/// <summary>
		/// The entity's IsBlinded flag mirrors the Blinded state so other code can read it without
		/// this component.
		/// </summary>
		private void StartBlindedHandler(DorvinoEventArgs eventArg)
		{
			AddStates(LifecycleState.Blinded);
			Entity.IsBlinded = true;
		}

		private void EndBlindedHandler(DorvinoEventArgs eventArg)
        {
			RemoveStates(LifecycleState.Blinded);
			Entity.IsBlinded = false;
		}

		/// <summary>
		/// The Underground flag toggles even without CharacterStats; only the stats mirror is
		/// skipped then.
		/// </summary>
		private void OnUndergroundEnabled(DorvinoEventArgs eventArgs)
		{
			var args = eventArgs as UndergroundEventArgs;

			if (characterStats)
				characterStats.IsUnderground = args.Enabled;

			if (args.Enabled)			
				AddStates(LifecycleState.Underground);			
			else
				RemoveStates(LifecycleState.Underground);
		}

		/// <summary>
		/// Each event restarts the timer from zero with the new duration rather than adding to what
		/// is left. A duration of zero or less ends invisibility on the next update.
		/// </summary>
		private void OnInvisibilityEnabled(DorvinoEventArgs eventArgs)
		{
			var args = eventArgs as InvisibilityEventArgs;
			EnableInvisibility(true);
			AddStates(LifecycleState.Invisible);
			invisibilityElapsed = 0;
			invisibilityDuration = args.Duration;
		}

		/// <summary>
		/// Hiding the MeshRenderer is what makes the character visually invisible; the stats flag
		/// is set first when stats exist.
		/// </summary>
		void EnableInvisibility(bool enabled)
		{
			if (characterStats)
				characterStats.IsInvisible = enabled;
			var meshRenderer = GetComponent<MeshRenderer>();
			meshRenderer.enabled = !enabled;
		}

		/// <summary>
		/// Leaves the state untouched while a combat move runs or after death, so attack and death
		/// animations are not overridden by idle.
		/// </summary>
		private void CharacterHasStoppedHandler()
        {
			if ((combatMoves != null && combatMoves.HasActiveMove()) || HasActiveState(LifecycleState.Dead))
				return;
			AddStates(LifecycleState.Idle);
			RemoveStates(LifecycleState.Running);
			DorvinoEventsHelper.ChangeAnimation(entity, IdleAnimation, true, 1f, false, false);
		}

		private void CharacterStartedRunningHandler()
		{
			CharacterUpdateRunningHandler(true);
		}

		/// <summary>
		/// Flags change only when start is true; with false it just reissues the run animation. It
		/// does nothing during a combat move, after death, or when Running is not available.
		/// </summary>
		private void CharacterUpdateRunningHandler(bool start)
        {
			if ((combatMoves != null && combatMoves.HasActiveMove()) || !HasAvailableState(LifecycleState.Running) || HasActiveState(LifecycleState.Dead))
				return;
			if(start)
            {
				AddStates(LifecycleState.Running);
				RemoveStates(LifecycleState.Idle);
			}
			DorvinoEventsHelper.ChangeAnimation(entity, "run", true, 1f, true, false);
		}
		
		/// <summary>
		/// SetState replaces every active flag with Dead, so any stun, pushback or other state is
		/// dropped without StateEnded events. The three branches are: normal death (cancel moves,
		/// play the animation, disable colliders and movement), boss dialogue posted immediately,
		/// or the looping wounded pose while colliders stay enabled.
		/// </summary>
		public virtual void OnDeath(bool playDeathAnim = true, bool cancelCM = true)
        {
			SetState(LifecycleState.Dead);
			DisableAIComponents();
			if (movementData)
				movementData.InputDirection = Vector2.zero;
			if (!HasDeathDialogueOption)
			{
				CombatMoves cm;
				// The CombatMoves is looked up again rather than taken from the cached field, and
				// both the active move and any buffered moves are cleared.
				if (cancelCM && (cm = GetComponent<CombatMoves>()))
				{
					cm.ForceCancelActiveMove(false);
					cm.FlushBufferedMoves();
				}				

				if (playDeathAnim)
					DorvinoEventsHelper.ChangeAnimation(entity, DeathAnimation, false, 1f, false, false);

				DisableCharacter();
			}
			else if (!DelayDeathDialogueDeathTrigger)
			{
				// Persistent event carrying this entity, its dialogue movement type and the room
				// found from the transform's parents.
				Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EnableBossDialogue, new EnableBossDialogueArgs()
				{
					BossEntity = entity,
					MovementType = MovementType,
					room = DorvinoRoom.GetParentRoom(transform)
				});
			}
			else
			{				
				DorvinoEventsHelper.ChangeAnimation(entity, "wounded", true, 1f, false, false);
			}

			Transform effect;
			// to prevent this from throwing an exception in the cases where the boss doesn't have one
			if ((effect = transform.Find("vfx_pushback")) != null)
			{
				var ps = effect.GetComponent<ParticleSystem>();
				if (ps)
				{
					ps.Stop();
				}
			}
		}

		public void DisableCharacter()
        {
			entity.CollidersEnable(false);
			entity.MovementEnable(false);
		}

		void EnableCharacter()
        {
			entity.CollidersEnable(true);
			entity.MovementEnable(true);
		}

		/// <summary>
		/// Entering an attack clears Charged and Tired, but their timers keep running; when those
		/// timers later reach zero, RemoveStates skips the already inactive flags, so no second
		/// StateEnded is posted.
		/// </summary>
		private void CombatMoveStartedHandler(DorvinoEventArgs eventArgs)
        {
			AddStates(LifecycleState.Attacking);
			RemoveStates(LifecycleState.Idle, LifecycleState.Running, LifecycleState.Charged, LifecycleState.Tired);
		}

		/// <summary>
		/// Idle is set even if the character is still moving; CheckIdleRunStates switches it to
		/// Running on the next update.
		/// </summary>
		private void CombatMoveEndedHandler(DorvinoEventArgs eventArgs)
        {
			RemoveStates(LifecycleState.Attacking);
			AddStates(LifecycleState.Idle);
            CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;
			// "Staggered" is the move name OnHit executes, so the stagger flag lasts exactly as
			// long as that move.
			if (args.Name == "Staggered")
			{
				// end the stagger state once the stagger move is over
				StaggerEventArgs staggerArgs = new StaggerEventArgs();
				staggerArgs.StaggerState = false;
				StaggerHandler(staggerArgs);
			}
		}

		/// <summary>
		/// Hurtbox changes reuse CollidersChangedEventArgs; a disabled hurtbox blocks new stuns
		/// and, while dodging, pushbacks.
		/// </summary>
		private void HurtboxChangedHandler(DorvinoEventArgs eventArgs)
        {
			var args = eventArgs as CollidersChangedEventArgs;
			if (characterStats)
				characterStats.IsHurtboxDisabled = !Convert.ToBoolean(args.Enabled);
		}

		private void CollidersChangedHandler(DorvinoEventArgs eventArgs)
        {
			var args = eventArgs as CollidersChangedEventArgs;
			entity.CollidersEnable(args.Enabled);
		}

		/// <summary>
		/// The guard matches StunEventHandler's, so the stun can only be removed by event under the
		/// same conditions that let it start.
		/// </summary>
		void OnRemoveStun(DorvinoEventArgs eventArgs)
        {
			if (!HasAvailableState(LifecycleState.Stunned) || (characterStats && characterStats.IsHurtboxDisabled) || entity.IsDead)
				return;    // this is an exploit fix
			RemoveStunState();
		}

		private void AddShieldDashHandler(DorvinoEventArgs eventArgs)
        {
			var args = eventArgs as AddShieldDashEventArgs;
			if (!HasAvailableState(LifecycleState.ShieldDashing))
				return;
			if (args.ShieldDashEnabled)
			{
				AddStates(LifecycleState.ShieldDashing);
			}
			else
			{
				RemoveStates(LifecycleState.ShieldDashing);
			}
		}

		/// <summary>
		/// Shared by the event path, OnHit (true) and CombatMoveEndedHandler (false); it does
		/// nothing when Staggered is not available.
		/// </summary>
		private void StaggerHandler(DorvinoEventArgs eventArgs)
		{
			var args = eventArgs as StaggerEventArgs;
			if (!HasAvailableState(LifecycleState.Staggered))
				return;
			if (args.StaggerState)
			{
				AddStates(LifecycleState.Staggered);
			}
			else
			{
				RemoveStates(LifecycleState.Staggered);
			}
		}

		/// <summary>
		/// Ignored when stun is unavailable, the hurtbox is off, the entity is dead, or this
		/// component is disabled. A repeated stun restarts the timer with the new duration. AI
		/// stays disabled until the stun ends, and the status effect event reports the same
		/// duration.
		/// </summary>
		private void StunEventHandler(DorvinoEventArgs eventArgs)
        {
			if (!HasAvailableState(LifecycleState.Stunned) ||
				(characterStats && characterStats.IsHurtboxDisabled) ||
				entity.IsDead || !enabled)
				return;
			if(combatMoves)
				combatMoves.ForceCancelActiveMove(false);
			DorvinoEventsHelper.ChangeAnimation(entity, IdleAnimation, true, 1f, true, false);
			var args = eventArgs as StunnedEventArgs;
			timelapseStun = 0;
			stunDuration = args.Duration;
			AddStates(LifecycleState.Stunned);
			DisableAIComponents();
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewStatusEffect, new StatusEffectEventArgs()
			{
				EffectName = "stunned",
				Duration = stunDuration,
				Entity = entity
			});
		}

		/// <summary>
		/// A new push overwrites direction, distance and progress, so it restarts the motion
		/// instead of stacking. Pushes are ignored while dodging with the hurtbox off, when the
		/// matching state is unavailable, after death, or when the pusher weight is zero.
		/// </summary>
		private void PushbackEventHandler(DorvinoEventArgs eventArgs)
        {
			if (HasActiveState(LifecycleState.Dodging) && characterStats && characterStats.IsHurtboxDisabled)
				return;
            var args = eventArgs as PushbackEventArgs;

			if ((args.PushbackType == PushbackType.Normal && !HasAvailableState(LifecycleState.PushedBack)) || 
				(args.PushbackType == PushbackType.Focused && !HasAvailableState(LifecycleState.FocusedPushback)) || 
				HasActiveState(LifecycleState.Dead) || args.PusherWeight == 0)
				return;
			if (!HasActiveState(LifecycleState.Attacking))
				DorvinoEventsHelper.ChangeAnimation(entity, IdleAnimation, true, 1f, false, false);

			float multi = 1;

			if (entity.HasTag("zaldezo"))
			{
				var zaldezoCombatMoves = GetComponent<ZaldezoCombatMoves>();
				if (zaldezoCombatMoves && zaldezoCombatMoves.CurrentCombatMoveName != null)
				{
					if (zaldezoCombatMoves.CurrentCombatMoveName == "ZaldezoRanged")
					{
						zaldezoCombatMoves.ForceCancelActiveMove(true);
					}

					if (zaldezoCombatMoves.CurrentCombatMoveName == "ZaldezoSecondaryShield")
					{
						multi = SHIELD_PUSHBACK_WEIGHT_MOD;
					}
				}
			}

			pusherWeight = args.PusherWeight;
			// An explicit push direction wins; otherwise the character is pushed straight away
			// from the pusher's position.
			if (args.PushDirection != Vector2.zero)
			{
				pushbackDirection = args.PushDirection.normalized;
			}
			else
			{
				pushbackDirection = ((Vector2)transform.position - args.PusherPosition).normalized;
			}
            pushbackTotalDistance = args.Distance;
            
			// With pusher weight 10, own weight 5 and distance 3, the clamped factor is 2 and the
			// push covers 6; under the shield move it is 2/3, so the push covers 2.
			float weightFactor = GetWeightFactor() / multi;
			pushbackTotalDistance *= weightFactor;			
            pushbackCurrentDistance = 0;
            pushbackCurve = args.PushbackCurve;

			if (args.PushbackType == PushbackType.Normal)			
				AddStates(LifecycleState.PushedBack);			
			else			
				AddStates(LifecycleState.FocusedPushback);
			
            // A still-playing pushback sound is kept rather than restarted; a stopped one is
            // released before a new one replaces it.
            if (pushbackSoundEvent.isValid())
            {
                if (pushbackSoundEvent.isStopped())
                {
                    pushbackSoundEvent.release();
                    pushbackSoundEvent = DorvinoAudioHelper.TryPlaySoundWithID("event:/sfx/Pushedback", gameObject, true, true);

                }
            }
            else
            {
                pushbackSoundEvent = DorvinoAudioHelper.TryPlaySoundWithID("event:/sfx/Pushedback", gameObject, true, true);
            }

			// Spawn the pushback particle effect if needed
			if (PushbackVFX != null)
			{
				// or just get the cached one
				Transform effectInstance = transform.Find("vfx_pushback");
                if (effectInstance == null)
                {
					// spawn and update transform
					effectInstance = PushbackVFX.Spawn().transform;
					effectInstance.SetParent(this.transform);
					effectInstance.localPosition =  Vector3.zero;
					effectInstance.gameObject.name = "vfx_pushback";
				}

				// play vfx
				var ps = effectInstance.GetComponent<ParticleSystem>();
				if(ps)
				{
					ps.Play();
				}
			}
		}

		/// <summary>
		/// The tired timer counts down in UpdateTiredState, which removes the flag when it reaches
		/// zero.
		/// </summary>
		private void TiredStartedHandler(DorvinoEventArgs eventArgs)
        {	
			if (!HasAvailableState(LifecycleState.Tired))
				return;			
			AddStates(LifecycleState.Tired);
			tiredTimer = (eventArgs as TiredEventArgs).Duration;
		}

		/// <summary>
		/// Works like TiredStartedHandler but for the Charged flag and chargedTimer.
		/// </summary>
		private void ChargedStartedHandler(DorvinoEventArgs eventArgs)
        {
			if (!HasAvailableState(LifecycleState.Charged))
				return;		
			AddStates(LifecycleState.Charged);
			chargedTimer = (eventArgs as ChargedEventArgs).Duration;
		}

		/// <summary>
		/// Staggers only on real damage to a living target with a known attacker, when not already
		/// staggered, not parrying, and not inside a move marked NoStaggerDuringCM.
		/// </summary>
		void OnHit(DorvinoEventArgs eventArgs)
		{			
			var args = eventArgs as HitResultsEventArgs;
			if (args.DamageTaken <= 0f)
				return;
			if (characterStats != null && characterStats.CurrentWillpower <= 0f)
				return;
			if (HasActiveState(LifecycleState.Staggered))
				return;
			if (args.Attacker == null)
				return;
			var combatMoves = GetComponent<CombatMoves>();
			if (combatMoves != null && combatMoves.ActiveCombatMove != null && combatMoves.ActiveCombatMove.Settings.NoStaggerDuringCM)
				return;

			// if currently invulnerable with a parry (zaldezo secondary block) don't stagger them
			if (HasActiveState(LifecycleState.Parryable))
				return;

			// The stagger move and the flag start together; CombatMoveEndedHandler clears the flag
			// when that move ends.
			if (combatMoves != null && HasAvailableState(LifecycleState.Staggered))
			{
				combatMoves.ExecuteCombatMove("Staggered", "stagger", default(LayerMask), null, true, false);
				StaggerEventArgs staggerArgs = new StaggerEventArgs();
				staggerArgs.StaggerState = true;
				StaggerHandler(staggerArgs);				
			}
		}

		private void UpdateInvisibilityState()
        {
			if (!HasActiveState(LifecycleState.Invisible))
				return;


            // The elapsed time comes from DorvinoTime for this entity, so invisibility follows the
            // game clock.
            invisibilityElapsed += DorvinoTime.GetElapsedGameTime(entity);
			if(invisibilityElapsed >= invisibilityDuration)
            {
				RemoveStates(LifecycleState.Invisible);
				EnableInvisibility(false);
			}
		}

		// Revive on any entity other than Zaldezo
		public void ReviveNonZaldezoEntity(string ReviveAnimation)
		{
			var context = GetComponent<CharacterStats>();
			if (context)
				context.HealUp(context[Stat.MaxWillpower], true, false);

			EnableAIComponents();
			EnableCharacter();
			SetState(LifecycleState.Idle);

			// play revive anim so that we block any actions
			if (combatMoves)
			{
				combatMoves.ExecuteCombatMove("NonZaldezoRevive", ReviveAnimation, (LayerMask)(1 << LayerMask.NameToLayer("Player")), null, true, true);
			}
		}

		/// <summary>
		/// Heals a share of max willpower (100 max at 0.5 gives 50) and starts the revive move, but
		/// leaves AI, colliders and movement off; OnReviveDone must follow to restore them and set
		/// Idle.
		/// </summary>
		public void Revive(DeathReviveEventArgs args)
		{
			var context = GetComponent<CharacterStats>();
			if (context)
				context.HealUp(context[Stat.MaxWillpower] * args.HealthPercentage, true, false);

			lastReviveType = args.ReviveType;

			// play revive anim so that we block any actions
			if (combatMoves)
			{
				combatMoves.ExecuteCombatMove("ZaldezoRevive", "revive", (LayerMask)(1 << LayerMask.NameToLayer("Enemy")), null, true, true);
			}
		}

		public void OnReviveDone()
		{
			EnableAIComponents();
			EnableCharacter();
			SetState(LifecycleState.Idle);

			if (lastReviveType == DeathReviveType.RevivedAtACost)
				DorvinoGame.Stories.DoCostPenalty(entity);
		}

		// available states
		public bool HasAvailableState(LifecycleState state)
        {
			return (AvailableStates & state) == state;
		}

		// active states 
		public bool HasActiveState(LifecycleState state)
        {
			return (State & state) == state;
		}

		public bool HasAnyActiveState(LifecycleState state)
		{
			return (State & state) != 0;
		}

		/// <summary>
		/// Each entry is tested with HasActiveState, so an entry that combines several bits matches
		/// only if all of them are set.
		/// </summary>
		public bool HasAnyActiveState(params LifecycleState[] states)
        {
			foreach(var state in states)
            {
				if (HasActiveState(state))
					return true;
            }
			return false;
        }

		public void AddToAvailableStates(params LifecycleState[] states)
        {
			foreach(var state in states)
            {
				AvailableStates |= state;
			}
        }

		public void RemoveFromAvailableStates(params LifecycleState[] states)
		{
			foreach (var state in states)
			{
				AvailableStates = AvailableStates & ~state;
			}
		}

		/// <summary>
		/// No availability check here; callers that need one test HasAvailableState first.
		/// IsStunnedOrStaggered is recomputed after each bit.
		/// </summary>
		void AddStates(params LifecycleState[] states)
        {
			foreach (var state in states)
			{
				State |= state;
				// The flag is recomputed from every active state, so adding another state keeps it
				// true while Stunned or Staggered is still active.
				Entity.IsStunnedOrStaggered = (State & LifecycleState.Stunned) != 0 || (State & LifecycleState.Staggered) != 0;
			}
		}

		/// <summary>
		/// Inactive flags are skipped, so StateEnded is posted once per flag that is actually
		/// cleared and never for a repeat removal.
		/// </summary>
		void RemoveStates(params LifecycleState[] states)
        {
			foreach (var state in states)
			{
				if (!HasActiveState(state))
					continue;
				State &= ~state;
				entity.PostSelfEvent(DorvinoEvents.StateEnded,new LifecycleStateEventArgs()
                {
					State = state
				});
				Entity.IsStunnedOrStaggered = (State & LifecycleState.Stunned) != 0 || (State & LifecycleState.Staggered) != 0;
			}
		}
		/// <summary>
		/// Replaces every flag at once without posting StateEnded; the entity flags are derived
		/// from the single new state only.
		/// </summary>
		protected void SetState(LifecycleState state)
		{
			Entity.IsDead = state == LifecycleState.Dead;
			Entity.IsStunned = state == LifecycleState.Stunned;
			Entity.IsStunnedOrStaggered = state == LifecycleState.Stunned || state == LifecycleState.Staggered;
			State = state;
		}

		/// <summary>
		/// Non-zaldezo characters have AI disabled every frame while pushed. The curve is sampled
		/// at the fraction travelled, then scaled by the weight factor again. With total 6, curve
		/// value 8, factor 2 and a frame of 0.02, the speed is 16 and progress grows by 0.32.
		/// </summary>
		void UpdatePushbackState()
        {
			if (!HasActiveState(LifecycleState.PushedBack) && !HasActiveState(LifecycleState.FocusedPushback))
				return;
			if (!entity.HasTag("zaldezo"))
				DisableAIComponents();
			if (pushbackCurrentDistance < pushbackTotalDistance)
            {
				// compute pushback step
				float step = pushbackCurrentDistance / pushbackTotalDistance;
				Vector3 pushback = (Vector3)pushbackDirection * pushbackCurve.GetValue(step);

				// apply weight factor
				float weightFactor = GetWeightFactor();
				pushback *= weightFactor;				

				// check and update pushback context
				float delta = (pushback * DorvinoTime.GetElapsedGameTime(entity)).magnitude;

				pushbackCurrentDistance += delta;


				float pushbackLeniency = 0.1f;
                // The push ends when it comes within 0.1 of the total, so tiny final steps are not
                // needed to finish it.
                if (pushbackCurrentDistance + pushbackLeniency >= pushbackTotalDistance)
				{
					RemovePushedBackState();
				}
				else
				{
					movementData.AnimationTranslationFlag = Convert.ToSingle(1);
					movementData.SetDesiredSpeed(pushback);
				}
			}		
		}

		/// <summary>
		/// Pusher weight over own weight, clamped to 0..2: 10 over 5 gives 2, 2 over 8 gives 0.25.
		/// Float division by a zero own weight gives infinity, which clamps to 2.
		/// </summary>
		float GetWeightFactor()
        {
			float factor = pusherWeight / movementData.Weight;
			factor = Mathf.Clamp(factor, 0, 2);
			return factor;
		}

		/// <summary>
		/// AI comes back only if no stun is active; RemoveStunState likewise waits while PushedBack
		/// is set, so whichever ends last restores control. The running call sets Running even when
		/// standing still; CheckIdleRunStates corrects it to Idle next frame.
		/// </summary>
		public void RemovePushedBackState()
        {
			movementData.AnimationTranslationFlag = Convert.ToSingle(0);
			pushbackTotalDistance = 0;
			pushbackCurrentDistance = 0;
			if(!HasActiveState(LifecycleState.Stunned))
			{
				EnableAIComponents();
				CharacterStartedRunningHandler();
			}
			if (HasActiveState(LifecycleState.PushedBack))
				RemoveStates(LifecycleState.PushedBack);
			else
				RemoveStates(LifecycleState.FocusedPushback);

            Transform effect;
            // to prevent this from throwing an exception in the cases where the boss doesn't have one
            if ((effect = transform.Find("vfx_pushback")) != null)
            {
                ParticleSystem ps = effect.GetComponent<ParticleSystem>();
                ps.Stop();
            }

        }

		/// <summary>
		/// Each frame the pathfinding target is set five units from the feared target along the
		/// line through this character: with the target at (0,0) and the character at (1,0), it
		/// becomes (5,0).
		/// </summary>
		void UpdateAfraidState()
        {
			if (!HasActiveState(LifecycleState.Afraid))
				return;
			if (HasActiveState(LifecycleState.Dead))
				return; // this is to prevent null exception when fear's used onto units who recently died
			var blackboard = GetComponent<Blackboard>();
			if (!blackboard)
				return;
			var go = blackboard.GetVariable<GameObject>("target").value;
			if (!go)
				return;
			TryDisableComponent<BehaviourTreeOwner>();
			TryDisableComponent<PlayerController>();
			if(combatMoves)
				combatMoves.ForceCancelActiveMove(false);
			float moveDistance = 5f;
			var targetPosition = go.transform.position;
			var direction = transform.position - targetPosition;
			var desiredPosition = direction.normalized * moveDistance;			
			var pathfinder = GetComponent<PathfinderBehaviour>();
			pathfinder.PathfindingTarget = targetPosition + desiredPosition;
		}

		/// <summary>
		/// The elapsed time must exceed the duration, so the stun lasts slightly past it; desired
		/// speed is zeroed every frame meanwhile.
		/// </summary>
		void UpdateStunState()
        {
			if (!HasActiveState(LifecycleState.Stunned))
				return;
			DisableAIComponents();
            if (stunDuration > 0f)
            {
				movementData.SetDesiredSpeed(Vector2.zero); // Deceleration doesn't work here due to a missed rigidbody set
				timelapseStun += DorvinoTime.GetElapsedGameTime(entity);
				if (timelapseStun > stunDuration)
				{
					RemoveStunState();
				}
			}
		}

		/// <summary>
		/// Resetting both timer fields keeps an old stun from carrying over into the next one;
		/// StunEventHandler sets them again.
		/// </summary>
		public void RemoveStunState()
        {
			timelapseStun = 0.0f;
			stunDuration = 0.0f;
			if (!HasActiveState(LifecycleState.PushedBack))
			{
				EnableAIComponents();
				CharacterStartedRunningHandler();
			}
			RemoveStates(LifecycleState.Stunned);
		}

		protected void TryDisableComponent<T>() where T : UnityEngine.MonoBehaviour
		{ // Disable component if it is defined and enabled
			T component = GetComponent<T>();
			if (component && component.enabled == true)
				component.enabled = false;
		}

		private void TryEnableComponent<T>() where T : UnityEngine.MonoBehaviour
		{ // Enable component if it is defined but disabled
			T component = GetComponent<T>();
			if (component && component.enabled == false)
				component.enabled = true;
		}

		/// <summary>
		/// Only the first Collider2D found on this object is toggled; other colliders are left as
		/// they are.
		/// </summary>
		protected void UpdateColliders(bool enabled)
        {
			var collider = GetComponent<Collider2D>();
			
			if(collider)
            {
				collider.enabled = enabled;
			}
        }

		/// <summary>
		/// The positive check keeps the timer at or below zero from counting down further and
		/// repeating RemoveStates.
		/// </summary>
		void UpdateChargedState()
        {
			if (!(chargedTimer > 0))
				return;

            chargedTimer -= DorvinoTime.GetElapsedGameTime(entity);
			if(chargedTimer <= 0)
            {
				RemoveStates(LifecycleState.Charged);
			}
		}

		void UpdateTiredState()
        {
			if (!(tiredTimer > 0))
				return;

			tiredTimer -= DorvinoTime.GetElapsedGameTime(entity);
			if (tiredTimer <= 0)
			{
				RemoveStates(LifecycleState.Tired);
			}
		}

		/// <summary>
		/// Turns off input, the behaviour tree, movement and pathfinding; missing components are
		/// skipped.
		/// </summary>
		public void DisableAIComponents()
        {
			TryDisableComponent<PlayerController>();
			TryDisableComponent<BehaviourTreeOwner>();
			TryDisableComponent<MoveBehaviour>();
			TryDisableComponent<PathfinderBehaviour>();
		}

		/// <summary>
		/// The reverse of DisableAIComponents; a component that is already enabled is left alone.
		/// </summary>
		void EnableAIComponents()
        {
			TryEnableComponent<PlayerController>();
			TryEnableComponent<BehaviourTreeOwner>();
			TryEnableComponent<MoveBehaviour>();
			TryEnableComponent<PathfinderBehaviour>();
		}

		/// <summary>
		/// Only collisions with objects that have an Entity component are forwarded, and they go
		/// out as this entity's own CollisionEvent.
		/// </summary>
		void OnCollisionEnter2D(Collision2D collision)
        {
			var collidedEntity = collision.transform.GetComponent<Entity>();
			if (!collidedEntity) return;
			entity.PostSelfEvent(DorvinoEvents.CollisionEvent, new CollisionEventArgs()
			{
				CollidedWith = collidedEntity
			});
		}
	}

}
