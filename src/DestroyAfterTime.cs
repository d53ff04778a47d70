/*
 * Adds its entity's elapsed game time on every update and recycles the object once the total
 * reaches Duration. With the default Duration of 0, this happens on the first update.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

public class DestroyAfterTime : DorvinoBehaviour
{
    public float Duration = 0;
    private float timeLapse;

    public override void OnUpdate()
    {
        base.OnUpdate();

        timeLapse += DorvinoTime.GetElapsedGameTime(entity);

        if (timeLapse >= Duration)
        {
            // The counter is reset before recycling, so a reused instance counts from zero again.
            timeLapse = 0;
            gameObject.Recycle();
        }
    }
}
