/*
 * Lays a slowing area around the source entity, starting at the animation's "Peak" event. At that
 * event it spawns AreaVFX as a child of the source, offset by VFXOffset and rotated by
 * VFXRotation, and sets StartSlowing. From then on, each update queries colliders on TargetLayer
 * within CollisionRadius and adds the slow buff to every BuffHolder found that is also close
 * enough by an isometric distance check. The collider buffer is allocated in OnCombatMoveStart,
 * which must run before the updates use it. Canceling the move recycles the spawned area effect if
 * one exists.
 */
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    public class CM_SamovilaIrinaChanneling : CombatMoveScript
    {
        public Buff SamovilaIriniaSlowDown;
        public GameObject AreaVFX;

        public float CollisionRadius;
        public LayerMask TargetLayer;

        public Vector2 VFXRotation;
        public Vector2 VFXOffset;

        private Collider2D[] hits;

        bool StartSlowing;

        GameObject RadiusVFXInstance;

        bool radiusVFXSet = false;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            // The buffer has a fixed size of 10, and OverlapCircleNonAlloc writes no more than
            // that, so any colliders beyond the first ten in the circle are left out for that
            // frame.
            hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
            {
                RadiusVFXInstance = AreaVFX.Spawn(sourceEntity.transform, sourceEntity.transform.position + (Vector3) VFXOffset);
                RadiusVFXInstance.transform.eulerAngles = VFXRotation;
                StartSlowing = true;
            }
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            if ( StartSlowing)
            {

                // Any entries past numfound are not written by this call.
                int numfound = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, CollisionRadius, hits, TargetLayer);


                DorvinoDebug.DrawCircle(sourceEntity.transform.position, CollisionRadius, Color.red);

                if (numfound == 0)
                    return;

                    foreach (Collider2D colliders in hits)
                    {
                        // Skips the collider on this script's own object, so it does not slow
                        // itself when it is on TargetLayer.
                        if (colliders != null && colliders.transform != this.transform)
                        {
                            BuffHolder buffholder = colliders.transform.GetComponent<BuffHolder>();

                            if (!buffholder)
                                continue;

                            // This is a second range test on top of the physics circle, so a
                            // collider touching the circle is still skipped when this distance
                            // comes out at or above CollisionRadius.
                            float distance = DorvinoMath.IsometricDistanceHack(colliders.transform.position, sourceEntity.transform.position);

                            if (distance < CollisionRadius)
                            {
                                // The buff is added on every update the holder stays in range, not
                                // once per move.
                                buffholder.AddBuff(SamovilaIriniaSlowDown, null);
                            }
                    }
                    }
            }
        }
          

        public override void OnCanceled()
        {
            base.OnCanceled();

            if (RadiusVFXInstance)
            {
                RadiusVFXInstance.Recycle();
            }
        }
    }
}
