/*
 * After each enable and a wait of checkAfterTime seconds, resizes the in-game camera through its
 * ProCamera2D to correctCamSizeValue with zero duration, but only when the current orthographic
 * size differs from that value.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using dorvino.code.game.utils;

public class CrossroadCampCamCheck : MonoBehaviour
{
    public float checkAfterTime = 1f;
    public float correctCamSizeValue = 3f;

    private void OnEnable()
    {
        this.StartCoroutine(CheckSizeAfter());
    }

    private IEnumerator CheckSizeAfter()
    {
        // Deactivating the object before this wait ends stops the coroutine, so no correction
        // happens.
        yield return new WaitForSeconds(checkAfterTime);

        var camera = Globals.Instance.InGameCamera;
        if(camera && camera.orthographicSize != correctCamSizeValue)
        {
            ProCamera2D pc2d = camera.GetComponent<ProCamera2D>();
            if (pc2d) {
                pc2d.UpdateScreenSize(correctCamSizeValue, 0.0f, EaseType.EaseInOut);
            }
        }
    }
}
