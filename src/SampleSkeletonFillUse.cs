/*
 * Loops a Spine skeleton's idle animation once a second and, each time, flashes the mesh with a
 * fill color through a material property block. Start runs forever as a coroutine: it restarts
 * "idle" once, queues a looping "idle" and then launches FlashRoutine. Start sets up the shared
 * block and renderer, so FlashRoutine must not run before it.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SampleSkeletonFillUse : MonoBehaviour
{
    MeshRenderer meshRenderer;
    MaterialPropertyBlock block;

    IEnumerator Start()
    {
        var state = GetComponent<SkeletonAnimation>().state;
        meshRenderer = GetComponent<MeshRenderer>();
        block = new MaterialPropertyBlock();
        meshRenderer.SetPropertyBlock(block);

        while(true)
        {
            yield return new WaitForSeconds(1);
            state.SetAnimation(0, "idle", false);
            state.AddAnimation(0, "idle", true, 0);
            StartCoroutine(FlashRoutine());
        }

    }

    IEnumerator FlashRoutine()
    {
        int fillAlpha = Shader.PropertyToID("_FillAlpha");
        int fillColor = Shader.PropertyToID("_FillColor");

        // Four cycles of 0.3 seconds each, 1.2 seconds in all: white fill, then dark red, then
        // fill alpha 0 to show the plain texture. Start launches a new flash every second, so a
        // new one begins before the previous one ends, and both write to the same block.
        for (int i = 0; i < 4; i++)
        {
            block.SetFloat(fillAlpha, 1);
            block.SetColor(fillColor, Color.white);
            meshRenderer.SetPropertyBlock(block);
            yield return new WaitForSeconds(0.1f);

            block.SetColor(fillColor, new Color(0.8f, 0f, 0f));
            meshRenderer.SetPropertyBlock(block);
            yield return new WaitForSeconds(0.1f);

            block.SetFloat(fillAlpha, 0);
            meshRenderer.SetPropertyBlock(block);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
