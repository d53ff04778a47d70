/*
 * Destroys its GameObject on the first OnUpdate in which every check in Coditions passes. A null
 * or empty list passes at once, so the object then goes on its first update.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;

public class ConditionedDestroy : DorvinoBehaviour
{
    public List<Check> Coditions;
    private bool markedForDestruction = false;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (markedForDestruction)
        {
            // wait for the gameObject to be destroyed
            return;
        }
        if (Evaluate() == true)
        {
            markedForDestruction = true;
            Destroy(gameObject);
        }
    }

    public bool Evaluate()
    {
        bool result = true;
        if(Coditions == null)
        {
            return true;
        }
        foreach (var cd in Coditions)
        {
            // The &= operator keeps evaluating every remaining check even after one has failed.
            result &= cd.Evaluate();
        }

        return result;
    }
}
