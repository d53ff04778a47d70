/*
 * On each enable, waits for the end of that frame, then unparents the object to the scene root.
 */
using System.Collections;
using UnityEngine;

public class ParentRemoval : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(WaitForNewLocation());
    }

    private IEnumerator WaitForNewLocation()
    {
        yield return new WaitForEndOfFrame();

        transform.parent = null;
    }
}
