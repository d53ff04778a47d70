/*
 * Boss spike driven by its animation events. At the "Peak" of its appear animation it spawns a
 * circular damager and becomes a pathfinding obstacle. When appear completes it loops idle, and
 * when death starts it stops being an obstacle. Each obstacle change enables or disables its
 * Collider2D and posts UpdateGridForObject with the collider bounds, so the grid can update that
 * area.
 */
using UnityEngine;

namespace dorvino.code.game.behaviours
{
  using game.combat;
  using game.combat.datatypes;
  using game.utils;
  using engine;

  public class StuhacBossSpikeBehaviour : DorvinoBehaviour
  {
    public LayerMask TargetLayer;
    [HideInInspector]
    public StuhacBossBehaviour ParentBoss;

    public string AppearAnim = "appear";
    public string IdleAnim = "idle";
    public string DeathAnim = "death";

    private Collider2D obstacleCollider;

    public override void GetReferences()
    {
      base.GetReferences();
      // The collider is toggled by animation events, so GetReferences must run before the first
      // one arrives.
      this.obstacleCollider = this.GetComponent<Collider2D>();
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);

      switch (eventId)
      {
        case DorvinoEvents.AnimationEvent:
          AnimationEventArgs args = eventArgs as AnimationEventArgs;
          if (args.AnimationName == AppearAnim && args.AnimationEvent == "Peak")
          {
            SpawnDamager();
            this.AddAsObstacle();
          }
          else if (args.AnimationName == AppearAnim && args.AnimationEvent == "Complete")
          {
            DorvinoEventsHelper.ChangeAnimation(entity, IdleAnim, true, 1f, false, false);
          }
          else if (args.AnimationName == DeathAnim && args.AnimationEvent == "Start")
          {
            this.RemoveAsObstacle();
          }
          break;
        default:
          break;
      }
    }

    private void SpawnDamager()
    {
      DamagerID damagerPrefab = Globals.Content.Damagers.GetById("Circular");
      // The damager is parented to the spike and placed at its position, then given this entity's
      // damage data and made to hit only TargetLayer.
      DamagerID damagerID = damagerPrefab.Spawn(this.transform);
      damagerID.transform.position = this.transform.position;

      var attackScript = damagerID.GetComponent<DamagerAttackScript>();
      var damager = GetComponent<Damager>();
      var attackValues = CombatRules.ComputeAttackValues(entity, damager);
      attackScript.SetProperties(damager.DamagerData, attackValues, new CombatMoveInstanceData(), 1f);
      attackScript.Configure(entity, new CombatMoveData(), Vector2.zero, this.TargetLayer);
    }

    private void AddAsObstacle()
    {
      this.obstacleCollider.enabled = true;
      // Bounds are posted after enabling, so they describe the active collider.
      this.UpdatePathfinding();
    }

    private void RemoveAsObstacle()
    {
      // Bounds are read before disabling, since a disabled collider reports empty bounds.
      Bounds bounds = this.obstacleCollider.bounds;
      this.obstacleCollider.enabled = false;
      // Posts the same event as UpdatePathfinding, but with the bounds captured before disabling.
      Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
        new ObstacleColliderBoundsEventArgs { ColliderBounds = bounds });
    }
    private void UpdatePathfinding()
    {
      Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
        new ObstacleColliderBoundsEventArgs { ColliderBounds = this.obstacleCollider.bounds });
    }
  }
}
