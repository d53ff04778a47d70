/*
 * Spike trap that spawns a "Circular" damager as its child once globals load. The damager's attack
 * is set up from this entity's Damager data and computed attack values, and it hits only
 * TargetMask layers. The damager is destroyed together with the trap.
 */
namespace dorvino.code.game.behaviours
{
  using engine;
  using game.combat;
  using game.combat.datatypes;
  using game.utils;
  using UnityEngine;

  /// <summary>
  /// Component used by the spikes_capsule entity
  /// </summary>
  public class SpikesBehaviour : DorvinoBehaviour
  {
    public LayerMask TargetMask;
    DamagerID damagerID;

    protected override void OnGlobalsLoaded()
    {
      base.OnGlobalsLoaded();
      var prefab = Globals.Content.Damagers.GetById("Circular");
      // Kept so the Destroyed handler can remove the spawned damager.
      damagerID = prefab.Spawn(this.transform);

      var attackScript = damagerID.GetComponent<DamagerAttackScript>();
      var damager = this.GetComponent<Damager>();
      var attackValues = CombatRules.ComputeAttackValues(this.entity, damager);
      attackScript.SetProperties(damager.DamagerData, attackValues, new CombatMoveInstanceData(), 1f);
      attackScript.Configure(this.entity, new CombatMoveData(), Vector2.zero, TargetMask);
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);

      switch (eventId)
      {
        case DorvinoEvents.Destroyed:
          // Unity's overloaded bool check also skips a damager that is already destroyed.
          if (damagerID && damagerID.gameObject)
          {
            Destroy(damagerID.gameObject);
          }
          break;
      }
    }
  }
}
