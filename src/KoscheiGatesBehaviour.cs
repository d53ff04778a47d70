/*
 * Drives one end of a two-gate steed run. A spawner gate creates a steed when its appear animation
 * completes, hands it the gate's TargetGate, then plays disappear. The other gate becomes a
 * collidable, oriented target that settles into a looping idle.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.utils;

public class KoscheiGatesBehaviour : DorvinoBehaviour 
{
    public GameObject Steed;
    public bool Spawner;
    public bool RightOrientation;

    [HideInInspector]
    public GameObject TargetGate;

    private void Start(){
        if (!Spawner){
            // Only the receiving gate gets its circle collider switched on, which gives the
            // steed's overlap check something to find. Left-facing receivers are mirrored by a
            // negative x scale.
            GetComponent<CircleCollider2D>().enabled = true;
            if (!RightOrientation){
                transform.localScale = new Vector2(-1.0f, 1.0f);
            }
        }
    }

    private void Update()
    {
    
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);
        
        if (eventId != DorvinoEvents.AnimationEvent)
        {
            return;
        }
        
        AnimationEventArgs animationEventArgs = eventArgs as AnimationEventArgs;

        if (animationEventArgs.AnimationName == "appear" && animationEventArgs.AnimationEvent == "Complete") {
            if (Spawner){
                // The steed starts at the gate and faces the way the gate is oriented. It is also
                // told which gate ends its run.
                GameObject inst = Steed.Spawn(transform.position);
                MovementData mv = inst.GetComponent<MovementData>();
                mv.Facing = RightOrientation ? Vector2.right : Vector2.left;
                inst.GetComponent<KoscheiSteedBehaviour>().TargetGate = TargetGate;
                entity.PostSelfEvent(
                    DorvinoEvents.AnimationChanging, 
                    new AnimationChangingEventArgs() {
                        AnimationName = "disappear",
                        Loop = false,
                        DoNothingIfSameAnimation = true
                    } 
                );
            }
            else {
                entity.PostSelfEvent(
                    DorvinoEvents.AnimationChanging, 
                    new AnimationChangingEventArgs() {
                        AnimationName = "idle",
                        Loop = true,
                        DoNothingIfSameAnimation = true
                    } 
                );
            }
        }
    }
}
