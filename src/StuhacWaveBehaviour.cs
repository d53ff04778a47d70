/*
 * Spawns a circular damager at this object's position when its animation reaches the "Peak" event,
 * targeting TargetLayer. The damager's attack values come from SourceEntity combined with the
 * Damager component on this object, so SourceEntity must be assigned before that event fires. The
 * base handler runs after the spawn.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

public class StuhacWaveBehaviour : DorvinoBehaviour
{
    public int Index;
    public LayerMask TargetLayer;

    [HideInInspector] public DMG_StuhacWave DMGStuhaWave;
    [HideInInspector] public Entity SourceEntity;

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        if(eventId == DorvinoEvents.AnimationEvent)
        {
            var animEvent = eventArgs as AnimationEventArgs;
            if(animEvent.AnimationEvent == "Peak")
            {
                var damagerPrefab = Globals.Content.Damagers.GetById("Circular");

                var damager = damagerPrefab.Spawn(transform);
                damager.transform.position = transform.position;

                var damagerScript = damager.GetComponent<DamagerAttackScript>();

                var damagerTemplate = GetComponent<Damager>();

                // The strength comes from SourceEntity's stats, not from this object's entity. The
                // template supplies the DamagerData passed just below.
                var attackValues = CombatRules.ComputeAttackValues(SourceEntity, damagerTemplate);

                damagerScript.SetProperties(damagerTemplate.DamagerData, attackValues, new(),1);

                damagerScript.Configure(SourceEntity, new(), UnityEngine.Vector2.zero, TargetLayer);
            }
        
        }

        base.OnSelfEvent(eventId, eventArgs);
    }
}
