/*
 * Finds targets around an attacker with 2D circle casts into a shared ten-slot hit buffer.
 * Single-target queries cast on enemy and hittable-environment layers; melee uses enemies only and
 * throwables use both. Unless auto-aim is off, they pick the nearest hit inside an aim cone around
 * the attacker's facing. The cone width depends on controller versus keyboard, melee versus
 * ranged, and the high auto-aim multiplier. Multi-target queries return the shared targets array
 * filled with living entities. Start must run before any query, and returned arrays are reused by
 * the next call.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.datatypes;
using UnityEngine;

namespace dorvino.code.game.utils
{
public class TargetSelection : MonoBehaviour
{
	public const int MaxNumberOfTargets = 10;
	/// <summary>
	/// The cast writes at most ten hits; any further colliders in range are not seen.
	/// </summary>
	RaycastHit2D[] hits;

	[HideInInspector]
	public Transform[] targets;

	void Start()
	{
		hits = new RaycastHit2D[MaxNumberOfTargets];
		targets = new Transform[MaxNumberOfTargets];
	}

	public Transform SearchForTarget( Entity attacker, float searchRange, bool meleeAttack )
	{
		return GetTarget( attacker, searchRange, meleeAttack );
	}

	public Transform GetThrowableTarget( Entity attacker, float range, bool meleeAttack, bool overrideAutoAimNone = false )
	{
		Vector3 attackerPosition = attacker.transform.position;
		// Clearing first matters because ClosestEnemyHit stops at the first empty slot, and stale
		// entries from an earlier cast would otherwise remain.
		Array.Clear( hits, 0, hits.Length );
		// A zero direction with infinite distance makes the cast act as an overlap check of the
		// circle at the attacker's position.
		Physics2D.CircleCastNonAlloc( attackerPosition, range, Vector2.zero, hits, Mathf.Infinity, GetThrowableEntitiesLayer() );
		return AdjustTowardsTarget( attacker, meleeAttack, overrideAutoAimNone );
	}

	public Transform GetTarget( Entity attacker, float range, bool meleeAttack )
	{
		Vector3 attackerPosition = attacker.transform.position;
		Array.Clear( hits, 0, hits.Length );
		Physics2D.CircleCastNonAlloc( attackerPosition, range, Vector2.zero, hits, Mathf.Infinity, GetEnemyLayer(meleeAttack) );
		return AdjustTowardsTarget( attacker, meleeAttack );
	}

	public Transform[] GetPickaxeTarget( Vector2 attackerPosition, float range, int enemyLayer )
	{
		Transform[] results = GetAllTargetsTransforms( attackerPosition, range, enemyLayer );
		// results and targets are the same array, so this pass writes back the entries
		// GetAllTargetsTransforms already set.
		for ( int i = 0; i < results.Length; i++ )
		{
			if ( hits[i].transform != null )
			{
				Entity entity = hits[i].transform.GetComponent<Entity>();
				if ( entity == null || entity.IsDead )
					continue;

				targets[i] = hits[i].transform;
			}
		}

		return results;
	}

	public Transform[] GetAllTargetsTransforms( Vector2 attackerPosition, float range, int enemyLayer )
	{
		Array.Clear( hits, 0, hits.Length );
		// Because targets is cleared, slots for dead or non-entity hits stay null, so the result
		// can have null gaps at any index, not only at the end.
		Array.Clear(targets, 0, targets.Length);
		Physics2D.CircleCastNonAlloc( attackerPosition, range, Vector2.zero, hits, Mathf.Infinity, enemyLayer );
		
		DorvinoDebug.DrawCircle(attackerPosition, range, Color.blue);
		for ( int i = 0; i < hits.Length; i++ )
		{
			if ( hits[i].transform != null )
			{
				Entity entity = hits[i].transform.GetComponent<Entity>();
				if ( entity == null || entity.IsDead )
					continue;

				targets[i] = hits[i].transform;
			}
		}

		return targets;
	}

	private int GetThrowableEntitiesLayer()
	{
		// Builds bit masks from layer names; throwable queries always include both layers.
		int enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
		int treeLayer = 1 << LayerMask.NameToLayer("Hitable_Environment");
		return enemyLayer | treeLayer;
	}
	private int GetEnemyLayer( bool meleeAttack )
	{
		int enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
		int treeLayer = 1 << LayerMask.NameToLayer("Hitable_Environment");
		return meleeAttack ? enemyLayer : enemyLayer | treeLayer;
	}

	public RaycastHit2D[] GetAllTargetsRaycasts( Vector2 attackerPosition, float range )
	{
		Array.Clear( hits, 0, hits.Length );
		Physics2D.CircleCastNonAlloc( attackerPosition, range, Vector2.zero, hits, Mathf.Infinity, GetEnemyLayer(false) );
		// Returns the shared buffer itself, so the caller's array is overwritten by the next query
		// on this component.
		return hits;
	}

	private Transform AdjustTowardsTarget( Entity attacker, bool meleeAttack, bool overrideAutoAimNone = false )
	{
		// AutoAim 0 disables aim assistance unless overrideAutoAimNone is set. A value of 2 scales
		// the cone by AutoAimHighMultiplier, and any other value uses 1. For example, a controller
		// melee angle of 30 with a multiplier of 1.5 becomes 45 degrees.
		if (DorvinoGame.MetaData.Settings.AutoAim == 0 && !overrideAutoAimNone) // no aim adjust at all
			return null;

		var movementData = attacker.GetComponent<MovementData>();

		bool notUsingKeyboard = false;
		notUsingKeyboard = IsControllerAJoystick(attacker);

		Transform targetTransform = null;

		GameFeelTweakables gftweaks = Globals.Instance.GameFeelTweakables;
		int angle = notUsingKeyboard ?
			(meleeAttack ? gftweaks.AutoTargettingAngleControllerMelee : gftweaks.AutoTargettingAngleControllerRanged) // Angle between controller axis and direction to enemy
				: (meleeAttack ? gftweaks.AutoTargettingAngleKeyboardMelee : gftweaks.AutoTargettingAngleKeyboardRanged); // Angle between mouse cursor direction (character's facing) and direction to enemy

		float aimMultiplier = DorvinoGame.MetaData.Settings.AutoAim == 2 ? gftweaks.AutoAimHighMultiplier : 1;
		targetTransform = ClosestEnemyHit( attacker, movementData, angle * aimMultiplier );

		// The buffer is emptied once the choice is made, so the next single-target query starts
		// clean.
		Array.Clear( hits, 0, hits.Length );

		return targetTransform;
	}

	private bool IsControllerAJoystick( Entity sourceEntity )
	{
		// Attackers without a PlayerController count as keyboard users and get the keyboard
		// angles.
		PlayerController playerController = sourceEntity.GetComponent<PlayerController>();
		if ( playerController == null )
			return false;
	
		SupportedController controller = DorvinoInput.GetCurrentDorvinoController( playerController );
		return controller != SupportedController.Keyboard;
	}

	private Transform ClosestEnemyHit( Entity attacker, MovementData movementData, float angle = 180f )
	{
		float minDist = float.MaxValue;
		Transform closestHit = null;

		for ( int i = 0; i < hits.Length; i++ )
		{
			RaycastHit2D hit = hits[i];
			// Casts fill the buffer from the front after it is cleared, so the first empty slot
			// marks the end of the results.
			if ( hit.transform == null )
				break;

			Vector3 attackerPosition = attacker.transform.position;
			Vector3 hitPosition = hit.transform.position;
			Vector3 directionToEnemy = (hitPosition - attackerPosition).normalized;

			// Candidates are ranked by DorvinoMath.IsometricDistanceHack, while the cone test uses
			// the plain normalized direction.
			float distanceToTarget = DorvinoMath.IsometricDistanceHack(hitPosition, attackerPosition);

			// Vector2.Angle is unsigned (0 to 180), so angle is a half-width on each side of
			// Facing. The default 180 accepts every direction.
			float angleToTarget = Vector2.Angle(movementData.Facing, directionToEnemy);
			if ( Mathf.Abs( angleToTarget ) <= angle && distanceToTarget < minDist )
			{
				minDist = distanceToTarget;
				closestHit = hit.transform;
			}
		}

		return closestHit;
	}

}
}
