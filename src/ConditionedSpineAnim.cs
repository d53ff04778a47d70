/*
 * Switches the entity's Spine animation to newAnim once, on the first OnUpdate where all checks in
 * Coditions pass. A null or empty list switches it on the first update, and changedAnim stops any
 * re-evaluation afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.utils;
using Spine.Unity;

[RequireComponent(typeof(Entity))]
[RequireComponent(typeof(SkeletonAnimation))]
public class ConditionedSpineAnim : DorvinoBehaviour
{
    public string newAnim;

    public List<Check> Coditions;
    private bool changedAnim = false;

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (changedAnim)
        {
            // do the job but only once
            return;
        }
        if (Evaluate() == true)
        {
            changedAnim = true;
            // This runs a single time, because changedAnim is set just before it even if the
            // checks keep passing.
            DorvinoEventsHelper.ChangeAnimation(entity, newAnim,true,1.0f,false, false);
        }
    }

    public bool Evaluate()
    {
        bool result = true;
        if (Coditions == null)
        {
            return true;
        }
        foreach (var cd in Coditions)
        {
            result &= cd.Evaluate();
        }

        return result;
    }

}
