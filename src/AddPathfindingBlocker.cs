/*
 * Keeps the pathfinding grid aware of this object's collider. The collider is enabled when globals
 * load and disabled on destroy. Each change posts a persistent grid-update event that carries the
 * collider's current bounds. GetReferences must run before either step, because both read the
 * cached collider.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

/// <summary>
/// Registers this object's collider as a pathfinding obstacle once the globals are loaded
/// </summary>
public class AddPathfindingBlocker : DorvinoBehaviour
{
    /// <summary>
    /// Cached once in GetReferences and used without a check, so the object must carry a
    /// Collider2D.
    /// </summary>
    private Collider2D obstacleCollider;
    
    public override void GetReferences()
    {
        base.GetReferences();
        obstacleCollider = GetComponent<Collider2D>();
    }

    protected override void OnGlobalsLoaded()
    {
        AddAsObstacle();
    }

    public override void OnDestroy()
    {
        // Runs before base.OnDestroy, so the grid update is posted while the collider's bounds can
        // still be read.
        RemoveAsObstacle();
        base.OnDestroy();
    }

    private void AddAsObstacle()
    {
        obstacleCollider.enabled = true;
        UpdatePathfinding();
    }

    private void RemoveAsObstacle()
    {
        obstacleCollider.enabled = false;
        UpdatePathfinding();
    }

    private void UpdatePathfinding()
    {
        // Posts the bounds as they are at this moment, so the receiver gets the same area both
        // when the obstacle appears and when it goes.
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
            new ObstacleColliderBoundsEventArgs {ColliderBounds = obstacleCollider.bounds});
    }
}
