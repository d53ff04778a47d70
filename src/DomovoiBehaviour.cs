/*
 * Plays the VFX at this object and, half a second later, swaps the domovoi's graphics. A first
 * parameter of exactly "hide" hides FinalGraphics. Any other value, or no parameter at all, hides
 * InitialGraphics if it is assigned and shows FinalGraphics.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.triggers;
using dorvino.code.game.utils;

using System.Collections;
using UnityEngine;

public class DomovoiBehaviour : DorvinoBehaviour, ITrigger
{
    public GameObject InitialGraphics;
    public GameObject FinalGraphics;
    public GameObject VFX;

    public void Trigger(params string[] parameters)
    {
        if (parameters.Length > 0)
        {
            string reason = parameters[0];

            if (reason == "hide")
            {
                StartCoroutine(AnimateHide());
            }
            else
            {
                StartCoroutine(AnimateReveal());
            }
        }
        else
        {
            StartCoroutine(AnimateReveal());
        }

    }

    private IEnumerator AnimateHide()
    {
        VFX.SpawnAsVFX(transform, false);
        yield return new WaitForSeconds(.5f);
        FinalGraphics.SetActive(false);
    }

    private IEnumerator AnimateReveal()
    {
        VFX.SpawnAsVFX(transform, false);
        yield return new WaitForSeconds(.5f);
        // InitialGraphics is optional because Unity's object-to-bool check skips it when
        // unassigned, while FinalGraphics must be set.
        if (InitialGraphics)
        {
            InitialGraphics.SetActive(false);
        }
        FinalGraphics.SetActive(true);
    }
}
