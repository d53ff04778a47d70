/*
 * Runs a pod that dies on its first hit or hatchling-spawn event and, when TimeUntilRevive is
 * positive, comes back to life after that much game time spent dead. OnSelfEvent routes hits and
 * spawn events to a forced kill through CharacterStats. The death animation's Start event launches
 * SpawnRoutine, and its Complete event moves the renderer to the GroundFX sorting layer.
 * SpawnRoutine shows a puff, then instantiates one random minion, registers it with any assigned
 * leshy and strips its XP and loot. Revival restores the sorting layer and plays appear, then
 * idle.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

public class HatchingPodBehaviour : DorvinoBehaviour
{
	/// <summary>
	/// Seconds of game time the pod stays dead before it revives; zero or less turns revival off,
	/// because OnUpdate then only resets the timer.
	/// </summary>
	public float TimeUntilRevive;

	public bool SpawnMinionsOnKilled = true;
	public GameObject VFXPuff;
	public List<GameObject> Minion;

	[HideInInspector]
	public CorruptedLeshyBehaviour LeshyTarget;

	[HideInInspector]
	public SmallLeshyBehaviour SmallLeshyTarget;

	private CombatMoves cm;
	private string UniqueName;
	private dorvino.code.engine.systems.DorvinoBusSystem.FrameEventCallback HatchlingSpawn_cb;
	private CharacterState charState;
	private MeshRenderer skeletonRenderer;
	private IsometricObject isometricObject;
	/// <summary>
	/// Guards OnHit so that repeated hits or spawn events force only one kill per life; it is
	/// cleared again on revive.
	/// </summary>
	private bool isDuringDeath;
	/// <summary>
	/// Game time accumulated while dead; it is set back to zero on any update where the pod is
	/// alive or revival is off.
	/// </summary>
	private float timelapse;

	public override void GetReferences()
	{
		base.GetReferences();

		charState = GetComponent<CharacterState>();

		cm = GetComponent<CombatMoves>();
		UniqueName = GetInstanceID().ToString();
		skeletonRenderer = GetComponent<MeshRenderer>();
		isometricObject = GetComponent<IsometricObject>();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (entity.IsDead && TimeUntilRevive > 0)
		{
			timelapse += DorvinoTime.GetElapsedGameTime(entity);
			if (timelapse >= TimeUntilRevive)
			{
				isDuringDeath = false;
				charState.ReviveNonZaldezoEntity("appear");
				// OverrideDeathAnimation lets appear replace the death pose. The renderer then
				// leaves GroundFX for Default and isometric sorting is re-enabled, so the pod
				// sorts with living objects again.
				entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "appear", Loop = false, OverrideDeathAnimation = true });

				skeletonRenderer.sortingLayerName = "Default";
				skeletonRenderer.sortingOrder = 0;
				isometricObject.enabled = true;
			}
		}
		else
		{
			timelapse = 0;
		}
	}

	protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
	{
		base.OnSelfEvent(eventId, eventArgs);

		if (eventId == DorvinoEvents.Hit)
		{
			OnHit(eventArgs);
		}

		if (eventId == DorvinoEvents.AnimationEvent)
		{
			OnAnimationEvent(eventArgs);
		}

		if (eventId == DorvinoEvents.HatchlingSpawn)
		{
			HatchlingSpawn(eventArgs);
		}
	}

	private void OnAnimationEvent(DorvinoEventArgs eventArgs)
	{
		var aea = eventArgs as AnimationEventArgs;

		if (aea.AnimationName == "death")
		{
			if (aea.AnimationEvent == "Start")
			{
				if (SpawnMinionsOnKilled)
					StartCoroutine(SpawnRoutine());
			}
			else if (aea.AnimationEvent == "Complete")
			{
				// After the death animation finishes, the corpse is drawn on the GroundFX layer;
				// revival in OnUpdate undoes this.
				skeletonRenderer.sortingLayerName = "GroundFX";
				skeletonRenderer.sortingOrder = 0;
			}
		}

		if (aea.AnimationName == "appear")
		{
			if (aea.AnimationEvent == "Complete")
			{
				entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "idle", Loop = true });
			}
		}
	}

	private void HatchlingSpawn(DorvinoEventArgs eventArgs)
	{
		// A hatchling-spawn event is handled as a hit, so it kills the pod through the same
		// once-per-life guard.
		OnHit(null);
	}

	private void OnHit(DorvinoEventArgs eventArgs)
	{
		if (!isDuringDeath)
		{
			isDuringDeath = true;
			GetComponent<CharacterStats>().ForceKillEnemy();
		}
	}

	private IEnumerator SpawnRoutine()
	{
		// A 0.2 s delay comes before the puff and a second one after it, the second only when
		// VFXPuff is set; WaitForSeconds runs on Unity's scaled time.
		yield return new WaitForSeconds( 0.2f );
		
		if( VFXPuff )
		{
			GameObject vfxGO = VFXPuff.Spawn();
			vfxGO.transform.position = transform.position;
			yield return new WaitForSeconds( 0.2f );
		}

		// The int form of Random.Range excludes the upper bound, so three prefabs give index 0, 1
		// or 2; Minion must hold at least one prefab.
		int index = Random.Range(0, Minion.Count);
		var minion = Instantiate(Minion[index], transform.position, Quaternion.identity);
		// Parenting the minion to the pod's parent keeps it in the same container as the pod
		// rather than under the pod itself.
		minion.transform.SetParent(transform.parent);

		if(LeshyTarget) { LeshyTarget.AddMinion(minion); }
		if(SmallLeshyTarget) { SmallLeshyTarget.AddMinion(minion); }

		// Minions hatched this way give no XP and drop no loot when they are killed.
		var entityDeath = minion.GetComponent<EntityDeath>();
		if(entityDeath)
		{
			entityDeath.AwardXP = false;
			entityDeath.DropLoot = null;
		}
	}
}
