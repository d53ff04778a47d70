/*
 * Hides the GameObject from the Hierarchy and Inspector once Start runs.
 */
using UnityEngine;

public class DorvinoHideInHierarchy : MonoBehaviour
{
    private void Start()
    {
        this.gameObject.hideFlags = HideFlags.HideInInspector | HideFlags.HideInHierarchy;
    }
}
