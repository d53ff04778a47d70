/*
 * Drives the hammer throw. On start it spawns a pair of start effects, and when ranged_start
 * completes it swaps to a loop animation, a loop sound and a pair of loop effects. Each update
 * keeps whichever effect pair exists on the entity and replaying. Once the ranged button is
 * released, or another button is pressed, EndRangedLoop picks the normal or charged end animation,
 * applies powershot modifiers, aims at a nearby target and stops the sound. OnDamagerPreConfig
 * then fits the created damager with the flying-hammer component and the equipped hammer's
 * sprites.
 */
using FMOD.Studio;
using FMODUnity;
using Spine;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoRanged : CombatMoveScript
	{
		public GameObject					VFXStartPrefab;
		public GameObject					VFXStartOverZaldezoPrefab;

		public GameObject					VFXLoopPrefab;
		public GameObject					VFXLoopOverZaldezoPrefab;

		private GameObject					vfxStart;
		private Entity						vfxStartEntity;  // don't want to call GetComponent all the time so store them
		private GameObject					vfxStartOverZaldezo;
		private Entity						vfxStartOverZaldezoEntity;

		private	GameObject					vfxLoop;
		private	Entity						vfxLoopEntity;
		private GameObject					vfxLoopOverZaldezo;
		private Entity						vfxLoopOverZaldezoEntity;

		[Header("Sounds")]
		[EventRef]
		public string						SfxStart;
		[EventRef]
		public string						SfxLoop;
		[EventRef]
		public string						SfxRelease;
		[EventRef]
		public string						SfxReleaseCharged;
		/// <summary>
		/// Holds whichever of the start or loop sound is playing; it is stopped and cleared on
		/// release or cancel.
		/// </summary>
		private AudioEventInstance			activeSfx;

		public float PowerShotDamageMultiplier = 2f;
		public float PowerShotRangeMultiplier = 1.5f;
		public float PowerShotAttackSpeedMultiplier = 1.5f;
		public float PowershotDelay;
		public float PowershotDuration;


		private InputData inputData;
		private uint buttonId;
		/// <summary>
		/// Set by the Powershot event of ranged_start: intParam 1 turns it on, and any other value
		/// turns it off. It is read when choosing the end animation, damage mods and spiral sprite.
		/// </summary>
		private bool powershotOn = false;
		private PlayerController playerController;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			inputData	= sourceEntity.GetComponent<InputData>();
			buttonId	= inputData.LastButtonPressedId;
			playerController = sourceEntity.GetComponent<PlayerController>(); 

			SpawnVFX(VFXStartPrefab, ref vfxStart, out vfxStartEntity);
			SpawnVFX(VFXStartOverZaldezoPrefab, ref vfxStartOverZaldezo, out vfxStartOverZaldezoEntity);
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent( animationName, eventName, floatParam, intParam, stringParam );

			if( animationName == "ranged_end" ) 
				if ( eventName == "Start")
				DorvinoAudioHelper.TryPlaySoundWithID(SfxRelease, sourceEntity.gameObject);

			if( animationName == "ranged_end_charged" ) 
				if (  eventName == "Start")
				DorvinoAudioHelper.TryPlaySoundWithID(SfxReleaseCharged, sourceEntity.gameObject);

			if(animationName == "ranged_start")
			{
				switch(eventName)
				{
					case "Start":
						// Starts the start sound only if none is held, so a repeated Start event
						// does not layer a second one.
						if(!activeSfx.isValid())
							activeSfx = DorvinoAudioHelper.TryPlaySoundWithID(SfxStart, sourceEntity.gameObject);
						break;
					case "Complete":
						if(activeSfx.isValid())
							activeSfx.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
						// The handle is replaced by the loop sound, so the stopped start sound is
						// no longer tracked.
						activeSfx = DorvinoAudioHelper.TryPlaySoundWithID(SfxLoop, sourceEntity.gameObject);
						StartLoop();
						break;

					case "Powershot":
						powershotOn = intParam == 1;
						break;
				}
			}

			// The targeting event enables the cursor trail, whose shape depends on the equipped
			// hammer.
			if( eventName == "IsTargetting" && intParam == 1 )
			{
				playerController.EnableCursorTrail(true);
				playerController.SetCursorTrailType(GetCursorType());
			}
		}

		private void StartLoop()
		{
			ChangeEntityAnimation("ranged_loop", true);

			SpawnVFX(VFXLoopPrefab, ref vfxLoop, out vfxLoopEntity);
			SpawnVFX( VFXLoopOverZaldezoPrefab, ref vfxLoopOverZaldezo, out vfxLoopOverZaldezoEntity );

			TryDestroyStartVFX();
		}

		private void SpawnVFX(GameObject vfxPrefab, ref GameObject vfx, out Entity vfxEntity)
		{
			// Spawned at the entity's position; OnUpdate keeps moving it there afterwards.
			vfx = vfxPrefab.Spawn(sourceEntity.transform.position);
			VFXBehaviour vfxBehaviour = vfx.GetComponent<VFXBehaviour>();
			vfxBehaviour.SetPlayerMovementData(movementData);

			vfxEntity = vfx.GetComponent<Entity>();
			// Playback rate is the move's animationTimeScale times attackSpeed; for example, 1 ×
			// 1.25 plays the effect at 1.25.
			vfxEntity.PostSelfEvent( DorvinoEvents.AnimationChanging,
									new AnimationChangingEventArgs()
									{
										TimeScale = settings.animationTimeScale * attackSpeed,
									}
								);
		}

		private void TryDestroyStartVFX()
		{
			if( vfxStart )
			{
				vfxStart.Recycle();
				vfxStart = null;
			}
			if( vfxStartOverZaldezo )
			{
				vfxStartOverZaldezo.Recycle();
				vfxStartOverZaldezo = null;
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// Returns while no InputData has been cached.
			if( inputData == null )
			{
				return;
			}

			bool isPressed = inputData.RangedIsPressed;
			// True on every frame after release; EndRangedLoop guards against repeating its work.
			if( !isPressed || ( isPressed && inputData.LastButtonPressedId != buttonId ) )
			{
				EndRangedLoop();
			}

			if( vfxStart )
			{
				sourceEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
				vfxStartEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
				vfxStartOverZaldezoEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
				vfxStart.transform.position = sourceEntity.transform.position;
				vfxStartOverZaldezo.transform.position = sourceEntity.transform.position;
			}

			if( vfxLoop )
			{
				sourceEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
				vfxLoopEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
				vfxLoopOverZaldezoEntity.PostSelfEvent( DorvinoEvents.PlayCurrentAnimation );
				vfxLoop.transform.position = sourceEntity.transform.position;
				vfxLoopOverZaldezo.transform.position = sourceEntity.transform.position;
			}
		}

		public override void OnCanceled()
		{
			base.OnCanceled();

			// Each effect pair is spawned together, so the OverZaldezo partner is recycled
			// alongside the main one.
			if( vfxStart )
			{
				vfxStart.Recycle();
				vfxStart = null;
				vfxStartOverZaldezo.Recycle();
				vfxStartOverZaldezo = null;
			}

			if( vfxLoop )
			{
				vfxLoop.Recycle();
				vfxLoop = null;
				vfxLoopOverZaldezo.Recycle();
				vfxLoopOverZaldezo = null;
			}

			if(activeSfx.isValid())
			{
				activeSfx.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				activeSfx.clearHandle();
			}

			playerController.EnableCursorTrail(false);
		}

		private void EndRangedLoop()
		{
			string animName = !powershotOn ? "ranged_end" : "ranged_end_charged";

			// Already being in the chosen end animation means this release was handled on an
			// earlier frame, so the modifiers below are not applied twice.
			if(state.CurrentAnimationName == animName)
			{
				return;
			}

			if( vfxLoop )
			{
				vfxLoop.Recycle();
				vfxLoop = null;
				vfxLoopOverZaldezo.Recycle();
				vfxLoopOverZaldezo = null;
			}

			TryDestroyStartVFX();

			if( powershotOn )
			{
				Damager				damager = GetComponent<Damager>();
				// Damage and range are multiplied while attack speed is overwritten. If both
				// multipliers start at 1, damage becomes 2, range 1.5 and attack speed 1.5 with
				// the defaults.
				damager.DamageMods.DamageMultiplier *= PowerShotDamageMultiplier;
				damager.DamageMods.RangeMultiplier *= PowerShotRangeMultiplier;
				damager.DamageMods.AttackSpeedMultiplier = PowerShotAttackSpeedMultiplier;
				settings.Powershot = true;
				// Recomputes the attack values from the changed multipliers.
				GetComponent<CombatMove>().RecalculateAttackValues();
			}

			playerController.EnableCursorTrail(false);

			// Outside target mode the throw auto-aims. A target picked within SearchTargetRange
			// turns the entity toward it and is told it was targeted, unless it is a breakable
			// obstacle with non-zero WeaponVulnerability.
			if (!state.IsInTargetMode)
			{
				Transform newTarget = Globals.Instance.TargetSelection.GetTarget(sourceEntity, settings.SearchTargetRange, settings.MeleeAttack);
				if (newTarget != null)
				{
					ObstacleBreakable obstacle = newTarget.GetComponent<ObstacleBreakable>();
					if (obstacle == null || obstacle.WeaponVulnerability == 0)
					{
						Vector3 diff = newTarget.position - sourceEntity.transform.position;
						movementData.InputDirection = diff;
						movementData.ComputeFacing(true);
						Entity newTargetEntity = newTarget.GetComponent<Entity>();
						if (newTargetEntity)
						{
							newTargetEntity.PostSelfEvent(DorvinoEvents.Targeted);
						}
					}
				}
			}

			movementData.LookAtEnabled = false;

			ChangeEntityAnimation(animName, false);

			if(activeSfx.isValid())
			{
				activeSfx.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				activeSfx.clearHandle();
			}
		}

		public override void OnDamagerPreConfig(GameObject damager)
		{
			base.OnDamagerPreConfig( damager );

			// Without an equipped hammer the damager is left as the base configured it.
			Weapon hammer = GetEquippedHammer();

			if( hammer == null )
			{
				return;
			}

			System.Type type = GetDamagerType( hammer.Data.WeaponId );
			// Adds the damager behaviour for the hammer; GetDamagerType gives DMG_FlyingHammer for
			// every id.
			damager.AddComponent( type );

			MovementData	damagerMovementData = damager.GetComponent<MovementData>();
			// Expects a child named body with an AnimationPlayback, whose parent carries
			// HammerProjectileVisualData.
			Transform		body = damager.transform.Find("body");
			AnimationPlayback playback = body.GetComponent<AnimationPlayback>();
			playback.SetMoveData(damagerMovementData);

			SetHammerGraphics(body, hammer);
		}

		public override void OnDamagerPostConfig( DamagerAttackScript damager )
		{
			base.OnDamagerPostConfig( damager );
			// Announces HammerReleased once the damager is fully configured.
			sourceEntity.PostSelfEvent(DorvinoEvents.HammerReleased);
		}

		private Weapon GetEquippedHammer()
		{
			Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
			return inventory.EquippedHammer;
		}

		private System.Type GetDamagerType( string hammerId )
		{
			return typeof( DMG_FlyingHammer );
		}

		private CursorTrailType GetCursorType()
		{
			Weapon hammer = GetEquippedHammer();
			if( hammer == null )
			{
				return CursorTrailType.Straight;
			}

			string hammerId =  hammer.Data.WeaponId;
			switch( hammerId )
			{
				// Only the fire hammer draws a circular trail; every other listed id, any unlisted
				// one and no hammer at all give Straight.
				case "weapon_primary_hammer":
					return CursorTrailType.Straight;
				case "weapon_primary_hammer_fire":
					return CursorTrailType.Circle;
				case "weapon_primary_hammer_ice":
					return CursorTrailType.Straight;
				case "weapon_primary_hammer_lightning":
					return CursorTrailType.Straight;
				case "weapon_primary_hammer_teleport":
					return CursorTrailType.Straight;
				case "weapon_primary_hammer_bouncer":
					return CursorTrailType.Straight;
				case "weapon_primary_hammer_heavy":
					return CursorTrailType.Straight;
			}

			return CursorTrailType.Straight;
		}

		private void SetHammerGraphics(Transform body, Weapon hammer)
		{
			HammerProjectileVisualData	visualData		= body.parent.GetComponent<HammerProjectileVisualData>();
			visualData.HammerSprite.sprite				= hammer.SpineSprite;

			Sprite spiralSprite	= GetSpiralSprite(hammer, powershotOn);
			// The spiral keeps its prefab sprite when the library has no match.
			if(spiralSprite)
			{
				visualData.HammerSpiral.sprite = spiralSprite;
			}
		}

		private void SetAttachmentOnSlot(SkeletonAnimation skeleton, string slot, Sprite sprite)
		{
		}

		private Sprite GetSpiralSprite(Weapon hammer, bool powershotOn)
		{
			string id = string.Empty;
			// The parameter shadows the field of the same name; the caller passes the current
			// powershot flag, so a powershot gets the charged spiral.
			if(powershotOn)
			{
				id = "spiral_hammer_charged";
			}
			else
			{
				id = "spiral_hammer";
			}
			Sprite sprite = Globals.Instance.ContentLibrary.WeaponSprites.GetById(id);
			return sprite;
		}
	}
}
