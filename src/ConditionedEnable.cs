/*
 * Applies a one-time switch once every check in Coditions passes: the optional GameObject is
 * activated and the optional behaviour enabled, or both are turned off when
 * disableInsteadOfEnabling is set. After it fires, the triggered flag stops any further
 * evaluation.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;

public class ConditionedEnable : DorvinoBehaviour
{   
    public List<Check> Coditions;
    private bool triggered = false;

    [SerializeField]
    private MonoBehaviour behaviourToEnable;

    [SerializeField]
    private GameObject objectToEnable;
    
    [SerializeField]
    private bool disableInsteadOfEnabling = false;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (triggered)
        {
            // do the job but only once
            return;
        }
        if (Evaluate() == true)
        {
            triggered = true;
            // state is true for enabling and false for disabling, and either target may be left
            // unassigned, in which case it is skipped.
            var state = !disableInsteadOfEnabling;
            if (objectToEnable)
            {
                objectToEnable.SetActive(state);
            }
            if (behaviourToEnable)
            {
                behaviourToEnable.enabled = state;
            }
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
